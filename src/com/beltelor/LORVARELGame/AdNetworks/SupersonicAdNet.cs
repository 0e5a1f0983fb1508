/*
 * Sets up Supersonic through the plain SDK with rewarded ads and a game-handled offerwall, keyed
 * by its app key.
 */
namespace com.beltelor.LORVARELGame.AdNetworks {
  class SupersonicAdNet {
    public static readonly AdNetworkProvider.IFactory factory = PlainSdkAdNet.factory(
      AdNetwork.Supersonic, cfg => cfg.supersonic.appKey,
      incentivized: true,
      offerwall: d => PlainSdkAdNet.gameHandledOfferwall(AdNetwork.Supersonic, d.session)
    );
  }
}
