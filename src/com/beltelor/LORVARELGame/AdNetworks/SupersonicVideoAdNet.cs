/*
 * Sets up SupersonicVideo through the plain SDK for interstitials only, sharing Supersonic's app
 * key.
 */
namespace com.beltelor.LORVARELGame.AdNetworks {
  class SupersonicVideoAdNet {
    public static readonly AdNetworkProvider.IFactory factory = PlainSdkAdNet.factory(
      AdNetwork.SupersonicVideo, cfg => cfg.supersonic.appKey,
      interstitials: true
    );
  }
}
