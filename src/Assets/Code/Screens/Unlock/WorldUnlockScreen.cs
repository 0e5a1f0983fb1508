using com.beltelor.LORVARELLib.Components;
using UnityEngine.UI;

namespace Assets.Code.Screens.Unlock {
  /// <summary>A locked world: buy it, buy it with coins, or unlock it for a while by a rewarded ad.</summary>
  public class WorldUnlockScreen : ItemUnlockScreenWithAds, IHasBuyWithCoinsButton {
    public UIClickForwarder buyWithCoins;
    public Text coinPrice;

    protected override void init() {
      base.init();
      buyWithCoins.gameObject.SetActive(false);
    }
  }

}
