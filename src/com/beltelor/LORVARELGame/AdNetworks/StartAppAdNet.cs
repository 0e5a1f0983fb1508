/*
 * Sets up StartApp through the plain SDK for banners and interstitials, keyed by the app id from
 * its id pair.
 */
namespace com.beltelor.LORVARELGame.AdNetworks {
  class StartAppAdNet {
    public static readonly AdNetworkProvider.IFactory factory = PlainSdkAdNet.factory(
      AdNetwork.StartApp, cfg => cfg.startApp.ids.appId,
      banners: true, interstitials: true
    );
  }
}
