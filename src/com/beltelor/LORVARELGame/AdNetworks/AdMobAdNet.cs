/*
 * Sets up AdMob through the plain SDK for banners and interstitials, with the interstitial id as
 * session key.
 */
namespace com.beltelor.LORVARELGame.AdNetworks {
  class AdMobAdNet {
    public static readonly AdNetworkProvider.IFactory factory = PlainSdkAdNet.factory(
      AdNetwork.AdMob, cfg => cfg.admob.interstitialId,
      banners: true, interstitials: true
    );
  }
}
