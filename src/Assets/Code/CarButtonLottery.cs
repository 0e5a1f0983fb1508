/*
 * Sets up a lottery car button from a skin model by showing its prefab, the lottery price from
 * config and its title. It then keeps the name or the price visible as the model's unlocked flag
 * changes.
 */
using Assets.Code.Configuration;
using Assets.Code.Models;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code {
  public class CarButtonLottery : CarButton {
    public GameObject priceTextGO;
    public GameObject carNameGO;
    public Text priceText;

    private CarsSkinModel model;

    public void setModel(CarsSkinModel model, FKRsGameConfig gameConfig) {
      this.model = model;
      setCar(model.prefab);
      setCarScale(25);
      uint lotteryPrice = gameConfig.coinCurrencySettings.lotteryAdditionalCarPrice;
      priceText.text = lotteryPrice.ToString();
      carName.text = model.prefab.iapData.defaultLanguageListing.title;
      showNameOrPrice(this.model.isUnlocked.value);

      this.model.isUnlocked.subscribe(unlocked => showNameOrPrice(unlocked));
    }

    /// <summary>
    /// A true flag shows the name and a false one shows the price, so exactly one of the two
    /// objects is active.
    /// </summary>
    private void showNameOrPrice(bool showName) {
      priceTextGO.gameObject.SetActive(!showName);
      carNameGO.gameObject.SetActive(showName);
    }
  }
}
