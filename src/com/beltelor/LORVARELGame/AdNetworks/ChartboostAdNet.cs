/*
 * Sets up Chartboost through the plain SDK for interstitials and rewarded ads, keyed by its app
 * id.
 */
namespace com.beltelor.LORVARELGame.AdNetworks {
  class ChartboostAdNet {
    public static readonly AdNetworkProvider.IFactory factory = PlainSdkAdNet.factory(
      AdNetwork.Chartboost, cfg => cfg.chartboost.appId,
      interstitials: true, incentivized: true
    );
  }
}
