using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>The game's view of its ads, whichever networks serve them.</summary>
  public interface LORVARELAds {
    /// <summary>True while an interstitial is being looked for.</summary>
    IRxVal<bool> interstitialLoading { get; }
    AdNetworkSignals signals { get; }
    /// <summary>The network whose interstitial was shown, or none.</summary>
    Future<Option<AdNetwork>> showInterstitial();
    IRxVal<bool> incentivizedAdAvailable { get; }
    /// <summary>None when no rewarded ad can be shown; else whether it was watched to the end.</summary>
    Option<Future<bool>> showIncentivized();
    /// <summary>Whether a banner is showing now.</summary>
    bool showBanner();
    void hideBanner();
    bool networkInitialized(AdNetwork network);
    /// <summary>
    /// Turns banners and interstitials off for good (something bought), and the offerwall where the
    /// config says so; rewarded ads stay, as the player asks for them.
    /// </summary>
    void suicide();
    bool suicided { get; }
    Future<Option<LorvarelOfferwall>> offerwall { get; }
  }
}
