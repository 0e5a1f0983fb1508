/*
 * Sets up MoPub through the plain SDK for banners and interstitials, with the banner id as session
 * key.
 */
namespace com.beltelor.LORVARELGame.AdNetworks {
  class MoPubAdNet {
    public static readonly AdNetworkProvider.IFactory factory = PlainSdkAdNet.factory(
      AdNetwork.MoPub, cfg => cfg.moPub.bannerId,
      banners: true, interstitials: true
    );
  }
}
