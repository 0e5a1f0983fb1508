/*
 * Sets up Vungle through the plain SDK for interstitials and rewarded ads, keyed by its app id.
 */
namespace com.beltelor.LORVARELGame.AdNetworks {
  class VungleAdNet {
    public static readonly AdNetworkProvider.IFactory factory = PlainSdkAdNet.factory(
      AdNetwork.Vungle, cfg => cfg.vungle.appId,
      interstitials: true, incentivized: true
    );
  }
}
