/*
 * Sets up Inneractive through the plain SDK for banners and interstitials, with the banner app id
 * as session key.
 */
namespace com.beltelor.LORVARELGame.AdNetworks {
  class InneractiveAdNet {
    public static readonly AdNetworkProvider.IFactory factory = PlainSdkAdNet.factory(
      AdNetwork.Inneractive, cfg => cfg.inneractive.bannerAppId,
      banners: true, interstitials: true
    );
  }
}
