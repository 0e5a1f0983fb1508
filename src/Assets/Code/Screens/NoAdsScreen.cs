using Assets.Code.Screens.Unlock;

namespace Assets.Code.Screens {
  /// <summary>Offers to remove the ads, or the whole game.</summary>
  public class NoAdsScreen : ItemUnlockScreen { }
}
