/*
 * Sets up AdBuddiz through the plain SDK for interstitials only, keyed by its publisher key.
 */
namespace com.beltelor.LORVARELGame.AdNetworks {
  class AdBuddizAdNet {
    public static readonly AdNetworkProvider.IFactory factory = PlainSdkAdNet.factory(
      AdNetwork.AdBuddiz, cfg => cfg.adBuddiz.publisherKey,
      interstitials: true
    );
  }
}
