using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>One started network and the ad kinds it serves.</summary>
  public interface IAdNetworkProvider {
    AdNetwork network { get; }
    Option<BannerFns> bannerFns { get; }
    Option<InterstitialFns> interstitialFns { get; }
    Option<IncentivizedFns> incentivizedFns { get; }
    Option<LorvarelOfferwall> offerwall { get; }
    AdNetworkSignals signals { get; }
  }
}
