/*
 * Sets up AppLovin through the plain SDK for banners, interstitials and rewarded ads, keyed by its
 * SDK key.
 */
namespace com.beltelor.LORVARELGame.AdNetworks {
  class AppLovinAdNet {
    public static readonly AdNetworkProvider.IFactory factory = PlainSdkAdNet.factory(
      AdNetwork.AppLovin, cfg => cfg.appLovin.sdkKey,
      banners: true, interstitials: true, incentivized: true
    );
  }
}
