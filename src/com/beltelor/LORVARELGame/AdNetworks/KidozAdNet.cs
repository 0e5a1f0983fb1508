/*
 * Sets up Kidoz through the plain SDK with an offerwall only. The Left side of the configured mode
 * gives a game-handled offerwall, and the Right side gives an SDK-handled panel.
 */
namespace com.beltelor.LORVARELGame.AdNetworks {
  class KidozAdNet {
    public static readonly AdNetworkProvider.IFactory factory = PlainSdkAdNet.factory(
      AdNetwork.Kidoz, cfg => cfg.kidoz.publisherId,
      offerwall: d => d.cfg.kidoz.mode.fold(
        _ => PlainSdkAdNet.gameHandledOfferwall(AdNetwork.Kidoz, d.session),
        _ => PlainSdkAdNet.sdkHandledOfferwall(AdNetwork.Kidoz, d.session)
      )
    );
  }
}
