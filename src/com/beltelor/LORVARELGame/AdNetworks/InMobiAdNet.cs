/*
 * Sets up InMobi through the plain SDK for banners, interstitials and rewarded ads, keyed by its
 * account id.
 */
namespace com.beltelor.LORVARELGame.AdNetworks {
  class InMobiAdNet {
    public static readonly AdNetworkProvider.IFactory factory = PlainSdkAdNet.factory(
      AdNetwork.InMobi, cfg => cfg.inMobi.accountId,
      banners: true, interstitials: true, incentivized: true
    );
  }
}
