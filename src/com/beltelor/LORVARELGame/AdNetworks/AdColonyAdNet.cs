/*
 * Sets up AdColony through the plain SDK for interstitials and rewarded ads, keyed by its app id.
 */
namespace com.beltelor.LORVARELGame.AdNetworks {
  class AdColonyAdNet {
    public static readonly AdNetworkProvider.IFactory factory = PlainSdkAdNet.factory(
      AdNetwork.AdColony, cfg => cfg.adColony.appId,
      interstitials: true, incentivized: true
    );
  }
}
