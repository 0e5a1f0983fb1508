/*
 * Gives each car prefab one cached unlock model. Its reactive isUnlocked flag is set true by a
 * store purchase or by a permanent unlock flag kept in player prefs. Neither route ever sets it
 * back to false.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.Models {
  public class CarsSkinModel {
    /// <summary>
    /// The static cache is keyed by prefab and shared by every caller of a.
    /// </summary>
    private static readonly Dictionary<CarSprites, CarsSkinModel> cache = new Dictionary<CarSprites, CarsSkinModel>();
    public static CarsSkinModel a(IPrefStoredPurchaseProvider iab, CarSprites prefab) {
      return cache.getOrUpdate(prefab, () => new CarsSkinModel(iab, prefab));
    }

    public readonly IAP iapData;
    public RxRef<bool> isUnlocked = new RxRef<bool>(false);
    public readonly IPrefStoredPurchase purchaseInfo;
    readonly PrefVal<bool> permanentlyUnlocked;
    public CarSprites prefab;
    public readonly WorldCarType type;

    private CarsSkinModel(
      IPrefStoredPurchaseProvider iab, CarSprites prefab
    ) {
      this.prefab = prefab;
      this.type = prefab.type;
      // The pref key uses the Android SKU on every platform, while the purchase lookup below uses
      // the SKU for the running platform.
      this.permanentlyUnlocked = PrefVal.player.boolean("car-permanent|"+prefab.iapData.androidSku, false);
      this.iapData = prefab.iapData;
      this.purchaseInfo = iab.getPurchase(prefab.iapData.skuForPlatform(UnityEngine.Application.platform));
      purchaseInfo.purchased.subscribe(purchased => {
        if (purchased) unlockTemporary();
      });

      if (this.permanentlyUnlocked.read) {
        unlockTemporary();
      }
    }

    /// <summary>
    /// Not stored, so after a restart the unlock returns only through the purchase or the permanent
    /// flag.
    /// </summary>
    public void unlockTemporary() => this.isUnlocked.value = true;

    public void unlockPermanently() {
      this.permanentlyUnlocked.write(true);
      unlockTemporary();
    }
  }
}
