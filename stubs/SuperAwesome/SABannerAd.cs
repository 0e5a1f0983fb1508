// Stands in for SuperAwesome's SABannerAd: the banner sizes that the config names.
namespace SuperAwesome {
  public partial class SABannerAd {
    public enum BannerSize { _320x50, _300x50, _728x90, _300x250 }
  }
}
