/*
 * Sets up InLocoMedia through the plain SDK for banners and interstitials, keyed by its app id.
 */
namespace com.beltelor.LORVARELGame.AdNetworks {
  class InLocoMediaAdNet {
    public static readonly AdNetworkProvider.IFactory factory = PlainSdkAdNet.factory(
      AdNetwork.InLocoMedia, cfg => cfg.inLocoMedia.appId,
      banners: true, interstitials: true
    );
  }
}
