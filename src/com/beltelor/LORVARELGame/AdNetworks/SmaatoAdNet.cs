/*
 * Sets up Smaato through the plain SDK for banners and interstitials, using the numeric publisher
 * id as text.
 */
namespace com.beltelor.LORVARELGame.AdNetworks {
  class SmaatoAdNet {
    public static readonly AdNetworkProvider.IFactory factory = PlainSdkAdNet.factory(
      AdNetwork.Smaato, cfg => cfg.smaato.publisherId.ToString(),
      banners: true, interstitials: true
    );
  }
}
