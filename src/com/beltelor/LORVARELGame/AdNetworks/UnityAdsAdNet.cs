/*
 * Sets up Unity Ads through the plain SDK for interstitials and rewarded ads, with the game id as
 * session key.
 */
namespace com.beltelor.LORVARELGame.AdNetworks {
  class UnityAdsAdNet {
    public static readonly AdNetworkProvider.IFactory factory = PlainSdkAdNet.factory(
      AdNetwork.UnityAds, cfg => cfg.unityAds.gameId,
      interstitials: true, incentivized: true
    );
  }
}
