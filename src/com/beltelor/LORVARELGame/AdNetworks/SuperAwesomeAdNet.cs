/*
 * Sets up SuperAwesome through the plain SDK for banners and interstitials, keyed by the banner id
 * as text.
 */
namespace com.beltelor.LORVARELGame.AdNetworks {
  class SuperAwesomeAdNet {
    public static readonly AdNetworkProvider.IFactory factory = PlainSdkAdNet.factory(
      AdNetwork.SuperAwesome, cfg => cfg.superAwesome.bannerId.ToString(),
      banners: true, interstitials: true
    );
  }
}
