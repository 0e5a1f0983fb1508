using com.beltelor.LORVARELLib.Components;
using UnityEngine.UI;

namespace Assets.Code.Screens.Unlock {
  /// <summary>A locked car: buy it, or try the coin box.</summary>
  public class CarUnlockScreen : ItemUnlockScreen {
    public UIClickForwarder buyWithCoins;
    public Image ChestImage;

    protected override void init() {
      base.init();
      buyWithCoins.gameObject.SetActive(false);
    }
  }
}
