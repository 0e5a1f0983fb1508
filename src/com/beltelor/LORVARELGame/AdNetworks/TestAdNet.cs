/*
 * Sets up the test network through the plain SDK with every ad kind and a game-handled offerwall;
 * its key is its own name.
 */
namespace com.beltelor.LORVARELGame.AdNetworks {
  class TestAdNet {
    public static readonly AdNetworkProvider.IFactory factory = PlainSdkAdNet.factory(
      AdNetwork.TestNetwork, _ => AdNetwork.TestNetwork.name(),
      banners: true, interstitials: true, incentivized: true,
      offerwall: d => PlainSdkAdNet.gameHandledOfferwall(AdNetwork.TestNetwork, d.session)
    );
  }
}
