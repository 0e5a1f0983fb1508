/*
 * Sets up SuperAwesomeVideo through the plain SDK for rewarded ads only, keyed by the SuperAwesome
 * video id as text.
 */
namespace com.beltelor.LORVARELGame.AdNetworks {
  class SuperAwesomeVideoAdNet {
    public static readonly AdNetworkProvider.IFactory factory = PlainSdkAdNet.factory(
      AdNetwork.SuperAwesomeVideo, cfg => cfg.superAwesome.videoId.ToString(),
      incentivized: true
    );
  }
}
