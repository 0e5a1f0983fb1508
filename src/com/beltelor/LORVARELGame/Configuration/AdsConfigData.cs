/*
 * Holds the ads part of the game config as immutable records: each ad network's keys and options,
 * plus the rules for when ads are on, interstitial timing, forced networks and the age question.
 * The ads initializer reads AdsEnabledWhen, ForceInitAdNetworks and InterstitialsCfg, the network
 * factories read their keys, and the age question network reads AgeQuestionCfg.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using KidozSDK;
using Size = com.beltelor.LORVARELLib.Configuration.Size;
using Rect = UnityEngine.Rect;

namespace com.beltelor.LORVARELGame.Configuration {
  public record AdmobCfg(string interstitialId, string bannerId, Option<bool> childDirected);
  public record AdBuddizCfg(string publisherKey);
  public record UnityAdsCfg(string gameId, string zoneId, string incentivizedZoneId, string incentivizedKey);
  public record AppLovinCfg(string sdkKey);
  public record ChartboostCfg(string appId, string appSignature);
  public record RevMobCfg(string appId, Rect topBannerRect, Rect bottomBannerRect, bool reloadBannerOnHide);
  public record VungleCfg(string appId);
  public record AdColonyCfg(string appId, string interstitialZoneId, string incentivizedZoneId);

  public record InMobiCfg(
    string accountId, long bannerPlacementId, long interstitialPlacementId, long incentivizedPlacementId,
    int bannerRefreshInterval, Size topBannerSize, Size bottomBannerSize,
    Option<float> interstitialForceReloadInterval, Option<InMobiCfg.AgeGroup> ageGroup, Option<InMobiCfg.Gender> gender
  ) {
    public enum AgeGroup {
      BELOW_18, BETWEEN_18_AND_20, BETWEEN_21_AND_24, BETWEEN_25_AND_34, BETWEEN_35_AND_54, ABOVE_55
    }
    public enum Gender { MALE, FEMALE }
  }

  public record InneractiveCfg(
    string bannerAppId, string interstitialAppId, int bannerRefreshInterval, Option<int> age,
    Option<InneractiveCfg.Gender> gender, Option<string> keywords, bool interstitialShowMuteButton
  ) {
    public enum Gender { MALE, FEMALE }
  }

  public record MoPubCfg(string bannerId, string tabletBannerId, string interstitialId, string tabletInterstitialId);

  public record StartAppCfg(
    StartAppCfg.Ids ids, bool enableReturnAds, StartApp.StartAppWrapper.BannerType bannerType,
    StartApp.StartAppWrapper.InterstitialMode interstitialMode
  ) {
    public record Ids(string appId, string developerId);
  }

  /// <summary>
  /// mode chooses the Kidoz offerwall, with GameButton on the Left and SdkButton on the Right.
  /// </summary>
  public record KidozCfg(string publisherId, string securityToken, Either<KidozCfg.GameButton, KidozCfg.SdkButton> mode) {
    /// <summary>The game shows its own button that opens the panel.</summary>
    public record GameButton;
    /// <summary>The SDK shows its panel with its own handle.</summary>
    public record SdkButton(Kidoz.PANEL_TYPE panelType, Kidoz.HANDLE_POSITION handlePosition);
  }

  /// <summary>Built under LORVARELConfig's argument names, read under OGuryAdNet's field names.</summary>
  public class OGuryCfg {
    public readonly bool eulaAtInit;
    public readonly float maxWaitForAdSeconds;

    public OGuryCfg(bool autoProcessUserData, float maxWaitForAdS) {
      eulaAtInit = autoProcessUserData;
      maxWaitForAdSeconds = maxWaitForAdS;
    }

    public override string ToString() { return $"OGuryCfg[eulaAtInit: {eulaAtInit}, maxWaitForAdSeconds: {maxWaitForAdSeconds}]"; }
  }

  public record SupersonicCfg(string appKey, string incentivizedName, string videoName);

  public record SmaatoCfg(
    int publisherId, int bannerId, int interstitialId, SmaatoCfg.BannerType bannerType,
    Option<string> bannerKeywordList, Option<string> bannerSearchQuery, bool bannerEnableCoppa,
    uint bannerReloadFrequency, bool locationUpdate
  ) {
    public enum BannerType { ALL, IMAGE, RICH_MEDIA, TEXT }
  }

  /// <summary>Networks started even when the config enables no ad type of theirs.</summary>
  public record ForceInitAdNetworks(HashSet<AdNetwork> networks) {
    public override string ToString() { return $"ForceInitAdNetworks({networks.asString()})"; }
  }

  /// <summary>
  /// All three times are seconds. A refreshPeriod of 0 or less turns refresh off,
  /// firstInterstitialDelay counts from when the ads object is built, and the cooldown runs from
  /// each shown interstitial.
  /// </summary>
  public record InterstitialsCfg(
    int refreshPeriod, int firstInterstitialDelay, int cooldownBetweenInterstitials, AdNetworkEmitter adNetworks
  );

  /// <summary>
  /// Given whether no-ads was bought, this says whether ads may show; the initializer turns ads off
  /// when it returns false.
  /// </summary>
  public interface IAdsEnabledWhen {
    bool adsEnabled(bool noAdsPurchased);
  }

  public static class AdsEnabledWhen {
    /// <summary>
    /// Ads never show, bought or not, and the initializer then starts only the forced networks.
    /// </summary>
    public record Never : IAdsEnabledWhen {
      public bool adsEnabled(bool noAdsPurchased) { return false; }
    }

    /// <summary>
    /// Ads show until no-ads is bought: false gives true and true gives false.
    /// </summary>
    public record IfNotPurchased : IAdsEnabledWhen {
      public bool adsEnabled(bool noAdsPurchased) { return !noAdsPurchased; }
    }
  }

  /// <summary>The age question: its texts and the options offered, each with what choosing it means.</summary>
  public record AgeQuestionCfg(string questionText, string disclaimerText, ReadOnlyCollection<AgeQuestionCfg.Opt> options) {
    /// <summary>
    /// type is one of NotNow, Never or Answer, folded in that order by the age question network.
    /// </summary>
    public record Opt(string text, OneOf<NotNow, Never, Answer> type);

    /// <summary>Ask again after the timeout (seconds) or in the next session.</summary>
    public record NotNow(Either<NotNow.NextSession, int> timeout, bool allowSubmit) {
      public record NextSession;
    }

    /// <summary>Never ask again.</summary>
    public record Never;

    /// <summary>
    /// value becomes the analytics event's label.
    /// </summary>
    public record Answer(string value);
  }

  public abstract class ApplyError { }
}
