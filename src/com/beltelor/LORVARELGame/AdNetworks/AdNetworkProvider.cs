/*
 * Builds one ad network provider from a per-network factory. The factory checks that the network
 * runs on the current platform, then decides which ad modes are on from the config and a player
 * pref. It switches off any mode the network has no setup function for and, if something remains
 * enabled, runs the network's initializer. The initializer's data is then passed to the setup
 * function of each enabled mode. The resulting provider holds only the functions that were built,
 * plus the network's signals, with offerwall calls wrapped to send analytics events.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public sealed class AdNetworkProvider : IAdNetworkProvider {
    /// <summary>
    /// Player pref, default false. When true, every mode a network has a setup function for is
    /// switched on even if the config leaves it off, and banners fall back to the bottom position.
    /// </summary>
    public static readonly PrefVal<bool> enableAllAdNetworks = PrefVal.player.boolean(
      "AdNetworkProvider_enableAllAdNetworks", false, true
    );

    /// <summary>
    /// Registry of the factories for the known networks.
    /// </summary>
    public static readonly ImmutableList<IFactory> factories = ImmutableList.Create<IFactory>(
      TestAdNet.factory,
      AdMobAdNet.factory,
      AdBuddizAdNet.factory,
      AppLovinAdNet.factory,
      AdColonyAdNet.factory,
      ChartboostAdNet.factory,
      RevMobAdNet.factory,
      UnityAdsAdNet.factory,
      InMobiAdNet.factory,
      InneractiveAdNet.factory,
      MoPubAdNet.factory,
      StartAppAdNet.factory,
      SmaatoAdNet.factory,
      SupersonicAdNet.factory,
      SupersonicVideoAdNet.factory,
      KidozAdNet.factory,
      OGuryAdNet.factory,
      InLocoMediaAdNet.factory,
      VungleAdNet.factory,
      SuperAwesomeAdNet.factory,
      SuperAwesomeVideoAdNet.factory,
      AgeQuestionAdNet.factory
    );

    /// <summary>
    /// A factory builds a provider for one network, or returns none when that network should not or
    /// could not be set up.
    /// </summary>
    public interface IFactory {
      AdNetwork adNetwork { get; }
      Option<IAdNetworkProvider> create(FactoryInitDependencies deps);

      /// <summary>Check if ad network supports banners</summary>
      bool supportsBanners { get; }

      /// <summary>Check if ad network supports interstitial ads</summary>
      bool supportsInterstitials { get; }

      /// <summary>Check if ad network supports incentivized ads</summary>
      bool supportsIncentivized { get; }
    }

    /// <summary>
    /// The mode flags after config, pref and support checks, handed to the initializer so it knows
    /// which parts of the network will be used.
    /// </summary>
    public struct FactoryInitEnabledModes {
      public readonly bool banners, interstitials, incentivized, offerwall;

      public FactoryInitEnabledModes(bool banners, bool interstitials, bool incentivized, bool offerwall) {
        this.banners = banners;
        this.interstitials = interstitials;
        this.incentivized = incentivized;
        this.offerwall = offerwall;
      }
    }

    public struct FactoryInitData {
      public readonly FactoryInitDependencies deps;
      public readonly FactoryInitEnabledModes enabled;

      public LORVARELConfig cfg => deps.cfg;
      public IGAClient analytics => deps.analytics;

      public FactoryInitData(FactoryInitDependencies deps, FactoryInitEnabledModes enabled) {
        this.deps = deps;
        this.enabled = enabled;
      }
    }

    public struct FactoryInitDependencies {
      public readonly LORVARELConfig cfg;
      public readonly IGAClient analytics;

      public FactoryInitDependencies(LORVARELConfig cfg, IGAClient analytics) {
        this.cfg = cfg;
        this.analytics = analytics;
      }
    }

    /// <summary>
    /// Data is whatever the network's initializer produces; the same value is passed to every setup
    /// function, so those functions can share SDK state created during init.
    /// </summary>
    public class Factory<Data> : IFactory {
      public AdNetwork adNetwork { get; }
      public readonly IEnumerable<RuntimePlatform> supportedPlatforms;

      /// <summary>
      /// May throw exceptions that will be logged.
      /// </summary>
      public readonly Fn<FactoryInitData, Option<InitializerResult>> initializer;
      /// <summary>
      /// None when the constructor got null, meaning the network cannot serve that mode; the
      /// supports flags below are derived from this.
      /// </summary>
      public readonly Option<CreateBannerFns> setupBanners;
      public readonly Option<Fn<Data, InterstitialFns>> setupInterstitials;
      public readonly Option<Fn<Data, IncentivizedFns>> setupIncentivized;
      public readonly Option<Fn<Data, LorvarelOfferwall>> setupOfferwall;

      public bool supportsBanners => setupBanners.isDefined;
      public bool supportsInterstitials => setupInterstitials.isDefined;
      public bool supportsIncentivized => setupIncentivized.isDefined;

      public struct InitializerResult {
        public readonly Data data;
        public readonly AdNetworkSignals signals;

        public InitializerResult(Data data, AdNetworkSignals signals) {
          this.data = data;
          this.signals = signals;
        }
      }
      /// <summary>
      /// Banners need the position type as well as the init data, so they use their own delegate
      /// instead of Fn.
      /// </summary>
      public delegate BannerFns CreateBannerFns(Data data, BannerCfg.Type type);

      public Factory(
        AdNetwork adNetwork, IEnumerable<RuntimePlatform> supportedPlatforms,
        Fn<FactoryInitData, Option<InitializerResult>> initializer,
        CreateBannerFns setupBanners = null, Fn<Data, InterstitialFns> setupInterstitials = null,
        Fn<Data, IncentivizedFns> setupIncentivized = null, Fn<Data, LorvarelOfferwall> setupOfferwall = null
      ) {
        this.adNetwork = adNetwork;
        this.supportedPlatforms = supportedPlatforms;
        this.initializer = initializer;
        // F.opt turns the null defaults into none, which is what marks a mode as unsupported.
        this.setupBanners = F.opt(setupBanners);
        this.setupInterstitials = F.opt(setupInterstitials);
        this.setupIncentivized = F.opt(setupIncentivized);
        this.setupOfferwall = F.opt(setupOfferwall);
      }
      
      /// <summary>
      /// Overload for initializers that always succeed: the result is wrapped in some, so only the
      /// other overload's initializers can decline by returning none.
      /// </summary>
      public Factory(
        AdNetwork adNetwork, IEnumerable<RuntimePlatform> supportedPlatforms,
        Fn<FactoryInitData, InitializerResult> initializer,
        CreateBannerFns setupBanners = null, Fn<Data, InterstitialFns> setupInterstitials = null,
        Fn<Data, IncentivizedFns> setupIncentivized = null, Fn<Data, LorvarelOfferwall> setupOfferwall = null
      ) : this(
        adNetwork, supportedPlatforms, initData => F.some(initializer(initData)),
        setupBanners, setupInterstitials, setupIncentivized, setupOfferwall
      ) { }

      public Option<IAdNetworkProvider> create(FactoryInitDependencies deps) {
        // The platform check runs before any config is read, so unsupported platforms skip all of
        // the later work.
        if (!supportedPlatforms.Contains(Application.platform)) {
          Log.info($"Ad network provider {adNetwork} is not supported on platform {Application.platform}.");
          return F.none<IAdNetworkProvider>();
        }
        var cfg = deps.cfg;

        // A network listed in the config's force-init list is still initialized when every mode
        // ends up off; its provider then carries only signals.
        var forceEnable = cfg.forceInitAdNetworks.networks.Contains(adNetwork);

        // The config's banner type comes first. Bottom is used only when the config gives none,
        // the pref is on, and the network has a banner setup.
        Option<BannerCfg.Type> bannerType =
          cfg.adNetBannerType(adNetwork) ||
          setupBanners.
            filter(_ => enableAllAdNetworks.value).
            map(_ => BannerCfg.Type.Bottom);
        // Example: the config asks for a bottom banner on a network whose factory got a null
        // banner setup; the error is logged and bannerType is reset to none, so no banner is
        // built.
        checkIfSubsystemIsSupported(
          "banners", ref bannerType, a => a.isDefined, F.none<BannerCfg.Type>(), setupBanners
        );

        // && binds tighter than ||, so this reads as (supported and pref) or config. The config
        // alone can enable an unsupported mode, which the next line then reverts with an error.
        var interstitialsEnabled =
          setupInterstitials.isDefined && enableAllAdNetworks.value || cfg.adNetInterstitialsEnabled(adNetwork);
        checkIfSubsystemIsSupported("interstitials", ref interstitialsEnabled, setupInterstitials);
        var incentivizedEnabled =
          setupIncentivized.isDefined && enableAllAdNetworks.value || cfg.adNetIncentivizedEnabled(adNetwork);
        checkIfSubsystemIsSupported("incentivized", ref incentivizedEnabled, setupIncentivized);
        var offerwallEnabled =
          setupOfferwall.isDefined && enableAllAdNetworks.value || cfg.adNetOfferwallEnabled(adNetwork);
        checkIfSubsystemIsSupported("offerwall", ref offerwallEnabled, setupOfferwall);

        // Built after the support checks, so the initializer sees the corrected flags rather than
        // the raw config.
        var initData = new FactoryInitData(deps, new FactoryInitEnabledModes(
          bannerType.isDefined, interstitialsEnabled, incentivizedEnabled, offerwallEnabled
        ));

        // If nothing is enabled and the network is not forced, the initializer is never called and
        // the SDK stays untouched.
        var anyEnabled = forceEnable || bannerType.isDefined || interstitialsEnabled || incentivizedEnabled || offerwallEnabled;
        if (!anyEnabled) {
          if (Log.isDebug) Log.rdebug(
            $"{adNetwork} not setting up: " +
            $"{nameof(bannerType)}={bannerType} " +
            $"{nameof(interstitialsEnabled)}={interstitialsEnabled} " +
            $"{nameof(incentivizedEnabled)}={incentivizedEnabled} " +
            $"{nameof(offerwallEnabled)}={offerwallEnabled}"
          );
          return F.none<IAdNetworkProvider>();
        }
        
        // Exceptions thrown while initializing are logged and the network is skipped instead of
        // failing the whole setup. An initializer that returns none also yields none, without a
        // log line.
        try {
          return initializer(initData).map(initResult => {
            // After the check, bannerType is only defined when a banner setup exists; flatMap
            // still yields none if either side is missing.
            var bannerFns = bannerType.flatMap(type => setupBanners.map(setup => setup(initResult.data, type)));
            var interstitialFns = createAdFunctions(interstitialsEnabled, setupInterstitials, initResult.data);
            var incentivizedFns = createAdFunctions(incentivizedEnabled, setupIncentivized, initResult.data);
            var offerwallFns = createAdFunctions(offerwallEnabled, setupOfferwall, initResult.data);
            // Analytics comes from the dependencies, so offerwall events go through the same
            // client the rest of the game uses.
            Option<LorvarelOfferwall> wrappedOfferwallFns = offerwallFns.map(ow => wrapOfferwallFns(ow, initData.analytics));

            IAdNetworkProvider provider = new AdNetworkProvider(
              adNetwork, bannerFns, interstitialFns, incentivizedFns, wrappedOfferwallFns, initResult.signals
            );
            // Debug level logs the full multi-line ToString; info level logs only the network.
            if (Log.isDebug) Log.rdebug($"Ad network setup complete: {provider}");
            else if (Log.isInfo) Log.info($"Ad network setup complete: {provider.network}");
            return provider;
          });
        }
        catch (Exception e) {
          Log.error($"Error while creating {adNetwork}, skipping", e);
          return F.none<IAdNetworkProvider>();
        }
      }

      /// <summary>
      /// Wraps either form of offerwall so every use sends an analytics event after the underlying
      /// call. The game-handled form reports show per network, labelled ready or not-ready from
      /// isReady as read after show. The SDK-handled form reports enable and disable with the
      /// network's name as the label.
      /// </summary>
      LorvarelOfferwall wrapOfferwallFns(LorvarelOfferwall ow, IGAClient analytics) =>
        ow.withFns(ow.fns.map(
          gameHandled => new GameHandledOfferwallFns(gameHandled.network, gameHandled.isReady, () => {
            gameHandled.show();
            analytics.Event(new GAEvent(
              "offerwall", $"show-{adNetwork}", gameHandled.isReady.value ? "ready" : "not-ready"
            ));
          }),
          sdkHandled => new SdkHandledOfferwallFns(sdkHandled.network, () => {
              sdkHandled.enable();
              analytics.Event(new GAEvent("offerwall", "sdk-enable", AdNetworkNames.name(adNetwork)));
            },
            () => {
              sdkHandled.disable();
              analytics.Event(new GAEvent("offerwall", "sdk-disable", AdNetworkNames.name(adNetwork)));
            }
          )
        ));

      /// <summary>
      /// If a mode is switched on but the network has no setup function for it, logs an error and
      /// replaces the value with disabledValue. This keeps enabled flags consistent with what can
      /// actually be built.
      /// </summary>
      void checkIfSubsystemIsSupported<Value, SetupFns>(string subsystemName,
        ref Value value, Fn<Value, bool> checkIfEnabled, Value disabledValue, Option<SetupFns> setupFns
      ) {
        if (checkIfEnabled(value) && setupFns.isEmpty) {
          Log.error($"[{adNetwork}] {subsystemName} system is enabled (value={value}), " +
            "however the ad network does not support them!");
          value = disabledValue;
        }
      }

      /// <summary>
      /// Boolean form: true counts as enabled and false is the disabled value.
      /// </summary>
      void checkIfSubsystemIsSupported<A>(string subsystemName, ref bool isEnabled, Option<A> setupFns) =>
        checkIfSubsystemIsSupported(subsystemName, ref isEnabled, a => a, false, setupFns);

      /// <summary>
      /// Returns none when the mode is off or unsupported; otherwise calls the setup function with
      /// the init data.
      /// </summary>
      static Option<AdFunctions> createAdFunctions<AdFunctions>(
        bool isEnabled, Option<Fn<Data, AdFunctions>> setupFns, Data data
      ) => isEnabled ? setupFns.map(f => f(data)) : F.none<AdFunctions>();
    }

    /// <summary>
    /// Every mode field is none when that mode was off, unsupported, or (for offerwall) left
    /// unwrapped because it was absent.
    /// </summary>
    public AdNetwork network { get; }
    public Option<BannerFns> bannerFns { get; }
    public Option<InterstitialFns> interstitialFns { get; }
    public Option<IncentivizedFns> incentivizedFns { get; }
    public Option<LorvarelOfferwall> offerwall { get; }
    public AdNetworkSignals signals { get; }

    public AdNetworkProvider(
      AdNetwork network,
      Option<BannerFns> bannerFns,
      Option<InterstitialFns> interstitialFns,
      Option<IncentivizedFns> incentivizedFns,
      Option<LorvarelOfferwall> offerwall,
      AdNetworkSignals signals
    ) {
      this.network = network;
      this.bannerFns = bannerFns;
      this.interstitialFns = interstitialFns;
      this.incentivizedFns = incentivizedFns;
      this.offerwall = offerwall;
      this.signals = signals;
    }

    /// <summary>
    /// Multi-line dump of every field, used by the debug log after setup.
    /// </summary>
    public override string ToString() =>
      $"{nameof(AdNetworkProvider)}[\n" +
      $"  {nameof(network)}: {network}, \n" +
      $"  {nameof(bannerFns)}: {bannerFns}, \n" +
      $"  {nameof(interstitialFns)}: {interstitialFns}, \n" +
      $"  {nameof(incentivizedFns)}: {incentivizedFns}, \n" +
      $"  {nameof(offerwall)}: {offerwall}, \n" +
      $"  {nameof(signals)}: {signals}\n" +
      $"]";
  }
}
