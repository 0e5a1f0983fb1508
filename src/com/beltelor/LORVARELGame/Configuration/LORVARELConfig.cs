/*
 * Builds a typed view of the game's configuration from a root config tree. The constructor reads
 * the "tlpgame" sub-config and turns each ad network's "ads.<name>" block into a settings object.
 * It also parses the interstitial, incentivized and banner emitters, offerwalls, analytics
 * dimensions and the age question. Emitters come from createEmitter, which reads a block's
 * "services" or, when the player preference forceEnableAllNetworks is on, enables every registered
 * network supporting that ad type. The preference is read only during construction, so toggling it
 * from the debug console takes effect on the next load.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Utilities;
using KidozSDK;
using SuperAwesome;
using com.beltelor.LORVARELGame.Analytics;

namespace com.beltelor.LORVARELGame.Configuration {
  /// <summary>
  /// Holds one parsed settings object per ad network plus the emitter, offerwall, link, analytics
  /// and age-question settings; every field is readonly and assigned exactly once in the
  /// constructor.
  /// </summary>
  public class LORVARELConfig {
    public const int version = 27;
    public readonly AdmobCfg admob;
    public readonly AdBuddizCfg adBuddiz;
    public readonly UnityAdsCfg unityAds;
    public readonly AppLovinCfg appLovin;
    public readonly ChartboostCfg chartboost;
    public readonly RevMobCfg revmob;
    public readonly VungleCfg vungle;
    public readonly AdColonyCfg adColony;
    public readonly InMobiCfg inMobi;
    public readonly InneractiveCfg inneractive;
    public readonly MoPubCfg moPub;
    public readonly StartAppCfg startApp;
    public readonly KidozCfg kidoz;
    public readonly OGuryCfg ogury;
    public readonly SupersonicCfg supersonic;
    public readonly SmaatoCfg smaato;
    public readonly IAPData iapData;
    public readonly SuperAwesomeCfg superAwesome;
    public readonly InLocoMediaCfg inLocoMedia;
    public readonly ForceInitAdNetworks forceInitAdNetworks;
    /// <summary>
    /// Emitter settings are optional: when the matching 'ads.interstitials', 'ads.incentivized' or
    /// 'ads.banner' block is absent the field is None, and the adNet*Enabled queries then report
    /// false for every network.
    /// </summary>
    public readonly Option<InterstitialsCfg> interstitials;
    public readonly Option<IncentivizedCfg> incentivized;
    public readonly Option<BannerCfg> banner;
    public readonly OfferwallsCfg offerwalls;
    public readonly AgeQuestionCfg ageQuestion;
    public readonly LinksCfg links;
    /// <summary>
    /// The whole root config, kept alongside the parsed values; ToString prints it last, after all
    /// typed settings.
    /// </summary>
    public readonly IConfig underlying;
    /// <summary>
    /// Supplied by the caller and stored as given; it is not read from the config tree.
    /// </summary>
    public readonly Option<GeocodeResult> geocodeResult;
    public readonly IAdsEnabledWhen adsEnabledWhen;
    public readonly GADimensionData gaDimensionData;

    /// <summary>
    /// Every per-network block is reached through adNetworkCfg, and the debug console hook is
    /// registered only after all fields are set. The no-ads SKU is taken from the caller and not
    /// from the tree.
    /// </summary>
    public LORVARELConfig(IConfig rootConfig, Option<GeocodeResult> geocodeResult, string noAdsSku) {
      underlying = rootConfig;
      var lorvarelCfg = rootConfig.getSubConfig("tlpgame");
      this.geocodeResult = geocodeResult;
      // Resolves a network to its block: the key is 'ads.' followed by the name AdNetworkNames.map
      // gives for that network, looked up under 'tlpgame' rather than the root.
      Fn<AdNetwork, IConfig> adNetworkCfg =
        network => lorvarelCfg.getSubConfig("ads." + AdNetworkNames.map[network]);

      // adnetworks
      admob = adNetworkCfg(AdNetwork.AdMob).mapVal(cfg => new AdmobCfg(
        cfg.getString("interstitial-id"),
        cfg.getString("banner-id"),
        cfg.optBool("child-directed")
      ));
      adBuddiz = adNetworkCfg(AdNetwork.AdBuddiz).mapVal(cfg => new AdBuddizCfg(cfg.getString("publisher-key")));

      unityAds = adNetworkCfg(AdNetwork.UnityAds).mapVal(cfg => new UnityAdsCfg(
        gameId: cfg.getString("game-id"),
        zoneId: cfg.getString("zone-id"),
        incentivizedZoneId: cfg.getString("inc-zone-id"),
        incentivizedKey: cfg.getString("inc-reward-key")
      ));
      appLovin = adNetworkCfg(AdNetwork.AppLovin).mapVal(cfg => new AppLovinCfg(cfg.getString("sdk-key")));
      chartboost = adNetworkCfg(AdNetwork.Chartboost).mapVal(cfg => new ChartboostCfg(
        cfg.getString("app-id"), cfg.getString("app-signature")
      ));
      // Banner rectangles come from 'banner-rects.top' and 'banner-rects.bottom'; each side may be
      // a screen percentage or an absolute value, as resolved by rect and rectParam.
      revmob = adNetworkCfg(AdNetwork.RevMob).mapVal(cfg => {
        var rectsCfg = cfg.getSubConfig("banner-rects");
        return new RevMobCfg(
          appId: cfg.getString("app-id"), topBannerRect: rect(rectsCfg.getSubConfig("top")),
          bottomBannerRect: rect(rectsCfg.getSubConfig("bottom")),
          reloadBannerOnHide: cfg.getBool("reload-banner-on-hide")
        );
      });
      vungle = adNetworkCfg(AdNetwork.Vungle).mapVal(cfg => new VungleCfg(cfg.getString("app-id")));
      adColony = adNetworkCfg(AdNetwork.AdColony).mapVal(cfg => new AdColonyCfg(
        appId: cfg.getString("app-id"), interstitialZoneId: cfg.getString("interstitial-zone-id"),
        incentivizedZoneId: cfg.getString("incentivized-zone-id")
      ));
      // The optional 'age-group' and 'gender' strings are mapped to enum values. An unrecognised
      // string goes through unknownSwitchCase, which logs it and yields None. A typo therefore
      // drops that one targeting setting instead of aborting the whole config.
      inMobi = adNetworkCfg(AdNetwork.InMobi).mapVal(cfg => {
        var accountId = cfg.getString("account-id");
        var bannerPlacementId = cfg.getLong("banner-placement-id");
        var bannerRefreshInterval = cfg.getInt("banner-refresh-interval");
        var topBannerSize = cfg.getSize("top-banner-size");
        var bottomBannerSize = cfg.getSize("bottom-banner-size");
        var interstitialPlacementId = cfg.getLong("interstitial-placement-id");
        var incentivizedPlacementId = cfg.getLong("incentivized-placement-id");
        return new InMobiCfg(
          accountId, bannerPlacementId, interstitialPlacementId, incentivizedPlacementId,
          bannerRefreshInterval: bannerRefreshInterval,
          topBannerSize: topBannerSize,
          bottomBannerSize: bottomBannerSize,
          interstitialForceReloadInterval:
            cfg.optFloat("interstitial-force-reload-interval-s"),
          ageGroup: cfg.optString("age-group").flatMap(s =>
            s == "below-18" ? InMobiCfg.AgeGroup.BELOW_18.some() :
            s == "between-18-20" ? InMobiCfg.AgeGroup.BETWEEN_18_AND_20.some() :
            s == "between-21-24" ? InMobiCfg.AgeGroup.BETWEEN_21_AND_24.some() :
            s == "between-25-34" ? InMobiCfg.AgeGroup.BETWEEN_25_AND_34.some() :
            s == "between-35-54" ? InMobiCfg.AgeGroup.BETWEEN_35_AND_54.some() :
            s == "above-55" ? InMobiCfg.AgeGroup.ABOVE_55.some() :
            unknownSwitchCase<InMobiCfg.AgeGroup>("InMobi", "age group", s)
          ),
          gender: cfg.optString("gender").flatMap(s =>
            s == "male" ? InMobiCfg.Gender.MALE.some() :
            s == "female" ? InMobiCfg.Gender.FEMALE.some() :
            unknownSwitchCase<InMobiCfg.Gender>("InMobi", "gender", s)
          )
        );
      });
      // 'age', 'gender' and 'keywords' are optional; gender follows the same log-and-ignore rule
      // for unknown strings as InMobi.
      inneractive = adNetworkCfg(AdNetwork.Inneractive).mapVal(cfg => {
        var bannerAppId = cfg.getString("banner-app-id");
        var bannerRefreshInterval = cfg.getInt("banner-refresh-interval");
        return new InneractiveCfg(
          bannerAppId,
          cfg.getString("interstitial-app-id"),
          bannerRefreshInterval,
          cfg.optInt("age"),
          cfg.optString("gender").flatMap(s =>
            s == "male" ? InneractiveCfg.Gender.MALE.some() :
            s == "female" ? InneractiveCfg.Gender.FEMALE.some() :
            unknownSwitchCase<InneractiveCfg.Gender>("Inneractive", "gender", s)
          ),
          cfg.optString("keywords"),
          cfg.getBool("interstitial-show-mute-button")
        );
      });
      // Phone and tablet IDs are read separately, for both banners and interstitials.
      moPub = adNetworkCfg(AdNetwork.MoPub).mapVal(cfg => new MoPubCfg(
        cfg.getString("banner-id"), cfg.getString("tablet-banner-id"),
        cfg.getString("interstitial-id"), cfg.getString("tablet-interstitial-id")
      ));
      // Unlike the optional targeting strings above, an unknown 'banner-type' or
      // 'interstitial-mode' here throws ArgumentException and so aborts construction of the whole
      // config.
      startApp = adNetworkCfg(AdNetwork.StartApp).mapVal(cfg => new StartAppCfg(
        new StartAppCfg.Ids(
          appId: cfg.getString("app-id"), developerId: cfg.getString("developer-id")
        ),
        cfg.getBool("enable-return-ads"),
        cfg.getString("banner-type").mapVal(s => {
          switch (s) {
            case "auto": return StartApp.StartAppWrapper.BannerType.Auto;
            case "standard": return StartApp.StartAppWrapper.BannerType.Standard;
            case "3d": return StartApp.StartAppWrapper.BannerType.P3D;
            default: throw new ArgumentException("Unknown startapp banner type: " + s);
          }
        }),
        cfg.getString("interstitial-mode").mapVal(s => {
          switch (s) {
            case "auto": return StartApp.StartAppWrapper.InterstitialMode.Auto;
            case "fullpage": return StartApp.StartAppWrapper.InterstitialMode.Fullpage;
            case "overlay": return StartApp.StartAppWrapper.InterstitialMode.Overlay;
            case "offerwall": return StartApp.StartAppWrapper.InterstitialMode.Offerwall;
            default: throw new ArgumentException("Unknown startapp interstitial mode: " + s);
          }
        })
      ));
      // 'mode' accepts two shapes: the plain string 'game-button', or a sub-config whose own
      // 'mode' is 'sdk-button' and which also names a panel side and a handle position.
      kidoz = adNetworkCfg(AdNetwork.Kidoz).mapVal(cfg => {
        // this is to maintain backwards compatibility.
        var gameButton =
          cfg.optString("mode")
            .filter(s => s == "game-button")
            .map(_ => new KidozCfg.GameButton());
        var sdkButton =
          cfg.optSubConfig("mode")
            .filter(c => c.getString("mode") == "sdk-button")
            .map(c => {
              // Panel side and handle position are matched exactly; any other string throws
              // ArgumentException naming the bad value.
              var panel = c.getString("panel-type");
              var panelType = 
                panel == "bottom" ? Kidoz.PANEL_TYPE.PANEL_BOTTOM :
                panel == "top" ? Kidoz.PANEL_TYPE.PANEL_TOP :
                panel == "left" ? Kidoz.PANEL_TYPE.PANEL_LEFT :
                panel == "right" ? Kidoz.PANEL_TYPE.PANEL_RIGHT :
                F.throws<Kidoz.PANEL_TYPE>(new ArgumentException($"Unknown panel type: {panel}"));
              var handle = c.getString("handle-position");
              var handlePosition =
                handle == "start" ? Kidoz.HANDLE_POSITION.START :
                handle == "center" ? Kidoz.HANDLE_POSITION.CENTER :
                handle == "end" ? Kidoz.HANDLE_POSITION.END :
                F.throws<Kidoz.HANDLE_POSITION>(
                  new ArgumentException($"Unknown handle position type: {handle}")
                );
              return new KidozCfg.SdkButton(panelType, handlePosition);
            });
        // The game-button form is tested first, so it wins if both somehow match. The result is a
        // Left holding GameButton or a Right holding SdkButton. If neither form matched, an
        // ArgumentException is thrown.
        var mode = gameButton.isDefined ? gameButton.get.left().r<KidozCfg.SdkButton>() :
                   sdkButton.isDefined ? sdkButton.get.right().l<KidozCfg.GameButton>() :
                   F.throws<Either<KidozCfg.GameButton, KidozCfg.SdkButton>>(
                     new ArgumentException("Can't parse kidoz mode from key 'mode'!")
                   );
        return new KidozCfg(
          publisherId: cfg.getString("publisher-id"),
          securityToken: cfg.getString("security-token"),
          mode: mode
        );
      });
      // 'eula-at-init' feeds autoProcessUserData, and 'max-wait-for-ad-s' is read as a float.
      ogury = adNetworkCfg(AdNetwork.OGury).mapVal(cfg => new OGuryCfg(
        autoProcessUserData: cfg.getBool("eula-at-init"),
        maxWaitForAdS: cfg.getFloat("max-wait-for-ad-s")));
      supersonic = adNetworkCfg(AdNetwork.Supersonic).mapVal(cfg => new SupersonicCfg(
        appKey: cfg.getString("app-key"),
        incentivizedName: cfg.getString("incentivized-name"), videoName: cfg.getString("video-name")
      ));
      // bannerReloadFrequency is clamped to zero before the unsigned cast, so -5 becomes 0 and 30
      // stays 30; without the clamp a negative value would wrap to a very large uint.
      smaato = adNetworkCfg(AdNetwork.Smaato).mapVal(cfg => new SmaatoCfg(
        publisherId: cfg.getInt("publisher-id"), bannerId: cfg.getInt("banner-id"),
        interstitialId: cfg.getInt("interstitial-id"), bannerType: cfg.getString("banner-type").mapVal(type => {
          switch (type) {
            case "all": return SmaatoCfg.BannerType.ALL;
            case "image": return SmaatoCfg.BannerType.IMAGE;
            case "rich-media": return SmaatoCfg.BannerType.RICH_MEDIA;
            case "text": return SmaatoCfg.BannerType.TEXT;
            default: throw new ArgumentException("Unknown banner type: " + type);
          }
        }), bannerKeywordList: cfg.optString("banner-keyword-list"),
        bannerSearchQuery: cfg.optString("banner-search-query"),
        bannerEnableCoppa: cfg.getBool("banner-enable-coppa"),
        bannerReloadFrequency: cfg.getInt("banner-reload-frequency").mapVal(i => (uint) (i >= 0 ? i : 0)),
        locationUpdate: cfg.getBool("location-update")
      ));
      // Top and bottom banner sizes go through saBannerSize, which accepts only four exact size
      // strings.
      superAwesome = adNetworkCfg(AdNetwork.SuperAwesome).mapVal(cfg => new SuperAwesomeCfg(
        cfg.getInt("banner-id"), cfg.getInt("interstitial-id"), cfg.getInt("video-id"),
        saBannerSize(cfg.getString("top-banner-size")),
        saBannerSize(cfg.getString("bottom-banner-size")),
        cfg.getBool("parental-gate-enabled")
      ));
      inLocoMedia = adNetworkCfg(AdNetwork.InLocoMedia).mapVal(cfg => new InLocoMediaCfg(
        appId: cfg.getString("app-id"), appSecret: cfg.getString("app-secret")
      ));
      
      // force init networks
      forceInitAdNetworks = new ForceInitAdNetworks(new HashSet<AdNetwork>(
        lorvarelCfg.getList("ads.force-init-networks", Config.stringParser)
          .Select(s => AdNetworkNames.map[s])
      ));
      
      // emitters
      interstitials = lorvarelCfg.optSubConfig("ads.interstitials").map(cfg => new InterstitialsCfg(
        refreshPeriod: cfg.getInt("refresh-period"),
        firstInterstitialDelay: cfg.getInt("first-interstitial-delay"),
        cooldownBetweenInterstitials: cfg.getInt("cooldown-between-interstitials"),
        adNetworks: createEmitter(AdNetworkEmitter.Type.Interstitial, cfg)
      ));
      // Each emitter block is handed to createEmitter with its ad type, so the force-enable
      // preference applies equally to interstitials, incentivized ads and banners.
      incentivized = lorvarelCfg.optSubConfig("ads.incentivized").map(cfg => new IncentivizedCfg(
        adNetworks: createEmitter(AdNetworkEmitter.Type.Incentivized, cfg)
      ));
      // The banner block additionally needs 'type' to be 'top' or 'bottom'; any other value
      // throws, quoting it.
      banner = lorvarelCfg.optSubConfig("ads.banner").map(cfg => new BannerCfg(
        type: cfg.getString("type").mapVal(v => {
          switch (v) {
            case "top": return BannerCfg.Type.Top;
            case "bottom": return BannerCfg.Type.Bottom;
            default: throw new Exception($"Unknown banner type: '{v}'");
          }
        }),
        adNetworks: createEmitter(AdNetworkEmitter.Type.Banner, cfg)
      ));

      // The no-ads SKU comes from the constructor argument, not from the config tree.
      iapData = new IAPData(noAdsSku);

      // ads
      adsEnabledWhen = lorvarelCfg.getSubConfig("ads.enabled-when").mapVal(cfg => {
        switch (cfg.getString("value")) {
          case "never": return (IAdsEnabledWhen) new AdsEnabledWhen.Never();
          case "always":
          case "if-not-purchased": return new AdsEnabledWhen.IfNotPurchased();
          default: throw new Exception($"Unknown 'ads enabled when': '{cfg}'");
        }
      });

      // goodies
      links = new LinksCfg(lorvarelCfg.getSubConfig("links"));

      // offerwalls
      offerwalls = lorvarelCfg.getSubConfig("offerwalls").mapVal(cfg =>
        new OfferwallsCfg(cfg.getSubConfigList("enabled").Select(scfg => new OfferwallsCfg.OfferwallEntry(
          scfg.getString("name").mapVal(name => AdNetworkNames.map[name]), scfg.getFloat("weight"))
        ).ToList().AsReadOnly(),
        disableForNoAds: cfg.getBool("disable-for-no-ads")));

      // analytics
      gaDimensionData = parseGaDimensions(lorvarelCfg.getSubConfigList("analytics.dimensions"));

      // age question
      ageQuestion = adNetworkCfg(AdNetwork.AgeQuestion).mapVal(parseAgeQuestionPart);

      // The registrations are attached to onShow, so this handler runs each time the console is
      // shown. The getters close over this instance and report the values as they were parsed.
      DConsole.instance.onShow += dc => {
        var reg = dc.registrarFor("LORVARELConfig");
        reg.register("banners", () => banner);
        reg.register("interstitials", () => interstitials);
        reg.register("incentivized", () => incentivized);
        reg.register("offerwalls", () => offerwalls);
        reg.register("forceEnableAllNetworks?", () => forceEnableAllNetworks);
        // One entry is registered per value in DConsole.bools, each writing that value into the
        // preference.
        foreach (var b in DConsole.bools) {
          reg.register(
            $"forceEnableAllNetworks={b}",
            () => {
              // Writing the preference does not rebuild this object, because the emitters were
              // already created from the old value; hence the 'effective on restart' reply.
              forceEnableAllNetworks.value = b;
              return $"{b} - effective on restart";
            }
          );
        }
      };
    }

    /// <summary> Set to true to enable every ad network that supports the ad type. </summary>
    static readonly PrefVal<bool> forceEnableAllNetworks =
      PrefVal.player.boolean("LORVARELConfig_forceEnableAllNetworks", false, true);

    /// <summary>
    /// When the preference is on, keeps only the provider factories that support the requested ad
    /// type and pairs each network with 1; when it is off, yields an empty sequence. For Banner,
    /// for example, only factories with supportsBanners pass the filter.
    /// </summary>
    static IEnumerable<Tpl<AdNetwork, int>> allNetworksFor(
      AdNetworkEmitter.Type type
    ) {
      return forceEnableAllNetworks.value
        ? AdNetworkProvider.factories
          .Where(f => {
            switch (type) {
              case AdNetworkEmitter.Type.Banner: return f.supportsBanners;
              case AdNetworkEmitter.Type.Incentivized: return f.supportsIncentivized;
              case AdNetworkEmitter.Type.Interstitial: return f.supportsInterstitials;
              default: throw new ArgumentOutOfRangeException("type", type, "unknown type");
            }
          })
          .Select(f => F.t(f.adNetwork, 1))
        : Enumerable.Empty<Tpl<AdNetwork, int>>();
    }
    
    /// <summary>
    /// With the preference on, the block's 'services' sub-config is never read and the emitter is
    /// built from allNetworksFor; otherwise 'services' alone defines the networks and their
    /// settings.
    /// </summary>
    static AdNetworkEmitter createEmitter(AdNetworkEmitter.Type type, IConfig cfg) {
      return forceEnableAllNetworks.value
        ? AdNetworkEmitter.apply(type, 0, allNetworksFor(type))
        : AdNetworkEmitter.apply(type, cfg.getSubConfig("services"));
    }

    /// <summary>
    /// Each entry supplies an unsigned 'index' and a string 'value'; the input order is kept in the
    /// array, and an empty list yields empty dimension data.
    /// </summary>
    public static GADimensionData parseGaDimensions(
      IEnumerable<IConfig> cfgList
    ) {
      return new GADimensionData(cfgList.Select(cfg => 
        new GADimension(cfg.getUInt("index"), cfg.getString("value"))
      ).ToImmutableArray());
    }

    /// <summary>
    /// Parses the question text, a disclaimer and a list of options, each pairing a display 'text'
    /// with a type.
    /// </summary>
    public static AgeQuestionCfg parseAgeQuestionPart(IConfig cfg) {
      var opts = cfg
        .getSubConfigList("options")
        .Select(optCfg => {
          // 'type' is either the bare string 'never' or a sub-config whose 'kind' is 'not-now' or
          // 'answer'. The string form is tried first, and the sub-config is read only when that
          // yields nothing. Any other kind throws ArgumentException.
          var type = 
            optCfg
              .optString("type")
              .filter(s => s == "never")
              .map(_ => new OneOf<AgeQuestionCfg.NotNow, AgeQuestionCfg.Never, AgeQuestionCfg.Answer>(
                new AgeQuestionCfg.Never()
              ))
              .getOrElse(() => {
                var kindCfg = optCfg.getSubConfig("type");
                return kindCfg.getString("kind").mapVal(
                  s => s == "not-now" ? new OneOf<AgeQuestionCfg.NotNow, AgeQuestionCfg.Never, AgeQuestionCfg.Answer>(
                    kindCfg.locally(() => {
                      // 'timeout' may be an integer number of seconds, giving Right, or the string
                      // 'next-session', giving Left. The integer reading is tried first, and the
                      // string reading is used only when that is None. If both fail, the exception
                      // below quotes the raw value.
                      var timeout = 
                        kindCfg.optInt("timeout")
                        // parse int to not now
                        .map(seconds => new Either<AgeQuestionCfg.NotNow.NextSession, int>(seconds)) 
                        // or find next session
                        || kindCfg.optString("timeout")
                          .filter(ss => ss == "next-session")
                          .map(_ =>
                            new Either<AgeQuestionCfg.NotNow.NextSession, int>(
                              new AgeQuestionCfg.NotNow.NextSession()
                            )
                          );
                      // allowSubmit is read from 'allow-submit' in the same kind block as the
                      // timeout.
                      return new AgeQuestionCfg.NotNow(
                        timeout: timeout.getOrThrow(() => new Exception(
                          $"Expected 'timeout' to be 'next-session' or (int) seconds, but was '{kindCfg.getObject("timeout")}'!"
                        )),
                        allowSubmit: kindCfg.getBool("allow-submit")
                      );
                    }))
                    : s == "answer" ? new OneOf<AgeQuestionCfg.NotNow, AgeQuestionCfg.Never, AgeQuestionCfg.Answer>(
                      new AgeQuestionCfg.Answer(kindCfg.getString("value"))
                    )
                    : F.throws<OneOf<AgeQuestionCfg.NotNow, AgeQuestionCfg.Never, AgeQuestionCfg.Answer>>(
                      new ArgumentException($"Unknown 'type': {s}")
                    )
                );
              });
          // Each option keeps its text together with the parsed type, whichever of the three cases
          // it is.
          return new AgeQuestionCfg.Opt(
            optCfg.getString("text"), type
          );
        })
        .ToList()
        .AsReadOnly();
      // Options keep their config order in a read-only list.
      return new AgeQuestionCfg(
        cfg.getString("question-text"),
        cfg.getString("disclaimer-text"),
        opts
      );
    }
    
    /// <summary>
    /// Logs the unknown value with its network and field, then returns None, so the optional enum
    /// parsing above degrades to 'not set' instead of throwing.
    /// </summary>
    static Option<A> unknownSwitchCase<A>(string prefix, string group, string value) {
      Log.error($"{prefix}: unknown {group} string '{value}'");
      return F.none<A>();
    }

    /// <summary>
    /// Matches exact strings only: '320x50' maps to _320x50, while '320X50' or any unlisted size
    /// throws ArgumentException.
    /// </summary>
    static SABannerAd.BannerSize saBannerSize(string size) {
      switch (size) {
        case "320x50": return SABannerAd.BannerSize._320x50;
        case "300x50": return SABannerAd.BannerSize._300x50;
        case "728x90": return SABannerAd.BannerSize._728x90;
        case "300x250": return SABannerAd.BannerSize._300x250;
        default: throw new ArgumentException($"Unknown banner size: {size}");
      }
    }

    /// <summary>
    /// Reads 'name' as a percentage and converts it with percentToAbsolute; only when that key is
    /// absent does it read 'name-a' as an absolute value. With left = 10 the result is
    /// pWidthToAbs(10); with only left-a = 40 it is 40.
    /// </summary>
    static float rectParam(IConfig cfg, string name, Fn<float, float> percentToAbsolute) {
      return cfg.optFloat(name).map(percentToAbsolute).getOrElse(() => cfg.getFloat(name + "-a"));
    }

    /// <summary>
    /// Horizontal values (left, width) convert through pWidthToAbs and vertical ones (top, height)
    /// through pHeightToAbs, so percentages follow the matching screen axis.
    /// </summary>
    static UnityEngine.Rect rect(IConfig cfg) {
      return new UnityEngine.Rect(
        rectParam(cfg, "left", ScreenUtils.pWidthToAbs),
        rectParam(cfg, "top", ScreenUtils.pHeightToAbs),
        rectParam(cfg, "width", ScreenUtils.pWidthToAbs),
        rectParam(cfg, "height", ScreenUtils.pHeightToAbs)
      );
    }

    /// <summary>
    /// Returns the banner position only when a banner block exists and the predicate holds for its
    /// emitter; otherwise None.
    /// </summary>
    public Option<BannerCfg.Type> adNetBannerType(
      Fn<AdNetworkEmitter, bool> predicate
    ) {
      return banner
        .filter(cfg => predicate(cfg.adNetworks))
        .map(_ => _.type);
    }

    /// <summary>
    /// Asks whether the given network is enabled in the banner emitter, yielding the banner
    /// position if so.
    /// </summary>
    public Option<BannerCfg.Type> adNetBannerType(AdNetwork adNetwork) {
      return adNetBannerType(a => a.networkEnabled(adNetwork));
    }
    
    /// <summary>
    /// None, meaning the emitter block was absent, counts as disabled without calling the
    /// predicate.
    /// </summary>
    static bool adNetIsEnabled(
      Option<AdNetworkEmitter> opt, Fn<AdNetworkEmitter, bool> predicate
    ) {
      return opt.map(predicate).getOrElse(false);
    }

    public bool adNetInterstitialsEnabled(
      Fn<AdNetworkEmitter, bool> predicate
    ) {
      // Projects the optional interstitial settings down to their emitter before testing it.
      return adNetIsEnabled(interstitials.map(_ => _.adNetworks), predicate);
    }

    public bool adNetInterstitialsEnabled(AdNetwork adNetwork) {
      return adNetInterstitialsEnabled(a => a.networkEnabled(adNetwork));
    }

    public bool adNetIncentivizedEnabled(
      Fn<AdNetworkEmitter, bool> predicate
    ) {
      return adNetIsEnabled(incentivized.map(_ => _.adNetworks), predicate);
    }

    public bool adNetIncentivizedEnabled(AdNetwork adNetwork) {
      return adNetIncentivizedEnabled(a => a.networkEnabled(adNetwork));
    }

    /// <summary>
    /// True if any configured offerwall entry satisfies the predicate; an empty 'enabled' list
    /// gives false.
    /// </summary>
    public bool adNetOfferwallEnabled(
      Fn<OfferwallsCfg.OfferwallEntry, bool> predicate
    ) {
      return offerwalls.entries.Any(e => predicate(e));
    }

    public bool adNetOfferwallEnabled(AdNetwork adNetwork) {
      // Matches on the entry's network type, which was resolved from its 'name' through
      // AdNetworkNames.map.
      return adNetOfferwallEnabled(e => e.type == adNetwork);
    }

    /// <summary>
    /// Lists the parsed settings by field name, followed by the raw root config.
    /// </summary>
    public override string ToString() {
      return "LORVARELConfig[" +
        $"{nameof(admob)}: {admob}, " +
        $"{nameof(adBuddiz)}: {adBuddiz}, " +
        $"{nameof(unityAds)}: {unityAds}, " +
        $"{nameof(chartboost)}: {chartboost}, " +
        $"{nameof(revmob)}: {revmob}, " +
        $"{nameof(vungle)}: {vungle}, " +
        $"{nameof(adColony)}: {adColony}, " +
        $"{nameof(inMobi)}: {inMobi}, " +
        $"{nameof(inneractive)}: {inneractive}, " +
        $"{nameof(moPub)}: {moPub}, " +
        $"{nameof(kidoz)}: {kidoz}, " +
        $"{nameof(startApp)}: {startApp}, " +
        $"{nameof(smaato)}: {smaato}, " +
        $"{nameof(supersonic)}: {supersonic}, " +
        $"{nameof(superAwesome)}: {superAwesome}, " +
        $"{nameof(inLocoMedia)}: {inLocoMedia}, " +
        $"{nameof(ogury)}: {ogury}, " +
        $"{nameof(forceInitAdNetworks)}: {forceInitAdNetworks}, " +
        $"{nameof(interstitials)}: {interstitials}, " +
        $"{nameof(incentivized)}: {incentivized}, " +
        $"{nameof(offerwalls)}: {offerwalls}, " +
        $"{nameof(banner)}: {banner}, " +
        $"{nameof(adsEnabledWhen)}: {adsEnabledWhen}, " +
        $"{nameof(links)}: {links}, " +
        $"{nameof(gaDimensionData)}: {gaDimensionData}, " +
        $"{nameof(underlying)}: {underlying}" +
      "]";
    }
  }
}
