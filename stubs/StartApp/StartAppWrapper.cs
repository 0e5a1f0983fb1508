// Stands in for StartApp's StartAppWrapper: the banner types and interstitial modes that the config names.
namespace StartApp {
  public static partial class StartAppWrapper {
    public enum BannerType { Auto, Standard, P3D }
    public enum InterstitialMode { Auto, Fullpage, Overlay, Offerwall }
  }
}
