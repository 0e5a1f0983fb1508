/*
 * Runs game startup from a separate loader scene as one coroutine. It shows progress on a slider
 * and status text, and starts the geocode lookup and the two config fetches in the background. It
 * then loads the main scene additively and waits a bounded time for the game config. Configs are
 * parsed from the fetch result, then the cache, then built-in defaults, before the rest is handed
 * to InitializationController. Stage timings go to the log and to analytics through a shared
 * static stopwatch and the currentStep counter. At the end the loader scene is unloaded and the
 * caller's callback runs.
 */
using System;
using System.Collections;
using System.Collections.Immutable;
using System.Diagnostics;
using System.IO;
using AdvancedInspector;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELGame.Services;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Android.Bindings;
using com.beltelor.LORVARELLib.Channel;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Filesystem;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Assets.Code.Configuration;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Web;
using Assets;

namespace Assets.Code.Init {
  /// <summary>
  /// Separate scene with a slider and text that is used when game is loaded from scratch.
  /// It loads in the main scene and sets up things that can be accessed later from main scene.
  /// </summary>
  public class Loader : MonoBehaviour, IMB_Start, IMB_OnValidate {
    /// <summary>
    /// C_LOADING is the analytics category for scene-load progress and stage timings; C_LOADER is
    /// used for fetch and geocoding events and as the log prefix.
    /// </summary>
    private const string C_LOADING = "Loading";
    private const string C_LOADER = "Loader";

    [SerializeField] private RuntimeSceneRef mainScene;

    /// <summary>
    /// Slider fractions that bound the main-scene load phase; stages after the scene load fill the
    /// rest up to 1, and OnValidate keeps start no greater than end.
    /// </summary>
    [SerializeField, RangeValue(0, 1)] private float sceneLoadStart = .2f;
    [SerializeField, RangeValue(0, 1)] private float sceneLoadEnd = .7f;

    /// <summary>
    /// Seconds the background geocoder and config fetchers may run; their results can still reach
    /// the cache after the loader has stopped waiting for them.
    /// </summary>
    [SerializeField] private float waitForBackgroundFetchForCaching = 120;
    /// <summary>
    /// How long startup waits for geocoding and configs; the cached variants are shorter because a
    /// previous value can stand in when the wait runs out.
    /// </summary>
    [SerializeField] private float waitForGeocodingNotCachedS = 10;
    [SerializeField] private float waitForGeocodingCachedS = 3;
    [SerializeField] private float waitForConfigsNotCachedS = 10;
    [SerializeField] private float waitForConfigsCachedS = 3;

    [SerializeField] private Slider slider;
    [SerializeField] private Text status;
    [SerializeField] private Texts texts;

    /// <summary>
    /// Pairs a stage with its status text; stageNameToText picks the first entry whose stage
    /// matches.
    /// </summary>
    [Serializable]
    struct InitStageText {
      public InitStageName stage;
      public string text;
    }
    [Serializable]
    struct Texts {
      public InitStageText[] stageTexts;
      public string startInitialization;
      public string loadingMainScene;
      public string loaded;
    }

    /// <summary>
    /// Scene-load progress thresholds; each is reported once as a "Progress N%" event when
    /// AsyncOperation.progress first reaches it.
    /// </summary>
    static readonly ImmutableArray<float> eventsOnProgress =
      ImmutableArray.Create(.25f, .5f, .75f, 1);

    /// <summary>
    /// Static, started in initialize and never reset, so "total" timings count from the first start
    /// of this stopwatch.
    /// </summary>
    static readonly Stopwatch total = new Stopwatch();
    /// <summary>
    /// Number of InitStageName values, used as the denominator when spreading post-scene stages
    /// over the slider.
    /// </summary>
    static readonly int REST_TOTAL_STEPS = Enum.GetValues(typeof(InitStageName)).Length;

    /// <summary>
    /// Counts loadProgress calls; step 0 puts the slider at 0 and later steps fill the range after
    /// sceneLoadEnd.
    /// </summary>
    uint currentStep;

    /// <summary>
    /// Sends both the timings of registerTime and a plain event with the same label.
    /// </summary>
    static void timedEvent(string label, Duration stageDuration, IGAClient analytics) {
      registerTime(label, stageDuration, analytics, null);
      analytics.Event(new GAEvent(C_LOADING, label, null));
    }

    /// <summary>
    /// Reports two timings: the stopwatch total under "total {name}" and the stage's own duration
    /// under name. A null stageStr is built from the duration's milliseconds; the Timing callback
    /// passes its own formatted string instead.
    /// </summary>
    static void registerTime(
      string name, Duration stageDuration, IGAClient analytics, string stageStr
    ) {
      var total_ms = (int) total.ElapsedMilliseconds;

      if (Log.isInfo) {
        if (stageStr == null) stageStr = $"stage={stageDuration.millis}ms";
        Log.info($"[{C_LOADER} stopwatch] {name}: total={total_ms}ms {stageStr}");
      }

      analytics.Timing(new GATiming(C_LOADING, $"total {name}", total_ms));
      analytics.Timing(new GATiming(C_LOADING, name, stageDuration.millis));
    }

    public void Start() {
      startInit(false, null);
    }

    /// <summary>
    /// Callers other than Start can pass the test-mode flag and an onFinish callback, which runs
    /// after the loader scene's unload call.
    /// </summary>
    public void startInit(bool isLevelTestMode, Act onFinish) {
      if (Log.isDebug) Log.rdebug($"[{C_LOADER}] Starting init - test={isLevelTestMode}");
      StartCoroutine(initialize(isLevelTestMode, onFinish));
    }

    float sceneLoadRange => sceneLoadEnd - sceneLoadStart;
    float restLoadRange => 1 - sceneLoadEnd;
    /// <summary>
    /// Maps scene progress into the scene band: with start .2 and end .7, p = .5 gives .2 + .5 * .5
    /// = .45.
    /// </summary>
    void sceneLoadProgress(float p) {
      slider.value = sceneLoadStart + p * sceneLoadRange;
    }

    /// <summary>
    /// A None text leaves the status label unchanged. For step n &gt; 0 the slider is sceneLoadEnd
    /// + (n - 1) / REST_TOTAL_STEPS * (1 - sceneLoadEnd); with end .7 and five stages, step 3 gives
    /// .7 + 2/5 * .3 = .82. The float cast avoids integer division of the uint step.
    /// </summary>
    void loadProgress(Option<string> statusText) {
      var _currentStep = currentStep;

      foreach (var text in statusText) {
        status.text = text;
      }

      slider.value = _currentStep == 0
        ? 0
        : sceneLoadEnd + (float) (_currentStep - 1) / REST_TOTAL_STEPS * restLoadRange;

      if (Log.isDebug) {
        Log.rdebug($"[{C_LOADER} {nameof(loadProgress)}] step={_currentStep} "
            + $"slider={slider.value} {statusText}");
      }
      currentStep++;
    }

    float configFetchMaxTime(bool hasCached) => hasCached
      ? waitForConfigsCachedS
      : waitForConfigsNotCachedS;

    IEnumerator initialize(bool isLevelTestMode, Act onFinish) {
      status.text = texts.startInitialization;
      // Yields one frame so the status text is drawn before the heavier work starts.
      yield return null;

      var analytics = new LoaderAnalytics(LORVARELGameAnalytics.analytics);
      analytics.AppView(new GAAppView("Preload screen"));

      // Started before any Timing scope opens, so every reported total includes all earlier
      // stages.
      total.Start();

      LORVARELErrorReporting.init();

      var log = Log.defaultLogger;
      // Each closed scope is reported through registerTime with the scope name and its formatted
      // duration.
      var timing = new Timing(data => {
        registerTime(
          data.scope, data.duration, analytics, stageStr: $"stage={data.durationStr}"
        );
      });

      // Root scope closed near the end of this method, giving the whole initialization's duration.
      timing.openScope("root");

      // Starting a stage advances the slider and opens a timing scope named after it; finishing
      // closes the innermost scope, so start and finish must pair up in nesting order.
      var stageReporting =
        new StageReporting<InitStageName>(
          s => {
            loadProgress(stageNameToText(s));
            timing.openScope(s.ToString());
          },
          s => timing.closeScope()
        );

      // Start of the game-config wait budget; because it is taken here, time spent loading the
      // main scene also counts against that budget.
      var configsStart = Time.realtimeSinceStartup;
      stageReporting.start(InitStageName.StartFetchConfigs);
      yield return null;

      // Both config fetches wait on this future, so each fetch starts only once geocoding has
      // resolved or timed out.
      var geocodeF =
        fetchGeocode(waitForBackgroundFetchForCaching, waitForGeocodingCachedS,
                     waitForGeocodingNotCachedS, analytics, log);

      // When a cache path exists, a successful fetch is written to it whenever it completes, even
      // if the loader has stopped waiting.
      Act<
        Future<Either<LORVARELConfigFetcher.Failure, ConfigJsonWithSource>>, Option<PathStr>
      > manageCache = (configF, cachePathOpt) => {
        foreach (var path in cachePathOpt)
          configF.onSuccess(cfgSrc => LORVARELCache.store(path, cfgSrc, log));
      };

      // Do game config stuff
      var gameConfigJsonF = fetchConfig(
        "game", log, analytics, geocodeF, _geocodeOpt => {
          var lorvarelConfigUrls = LORVARELSettings.configurationUrls.game;

          var res =
            LORVARELConfigFetcher.fetch(
              gameCfgVer, _geocodeOpt, waitForBackgroundFetchForCaching, lorvarelConfigUrls
            );

          log.debug($"Fetching game configs for {gameCfgVer}, {_geocodeOpt}, " +
            $"timeout={waitForBackgroundFetchForCaching} from {lorvarelConfigUrls.asString()}"
          );
          return res;
        }
      );
      // Cache path keyed by config version; None disables both storing and the cache fallback for
      // the game config.
      var gameCfgCachePath = LORVARELCache.pathFor(gameCfgVer);
      manageCache(gameConfigJsonF, gameCfgCachePath);

      // Try to fetch tlpgame cfg.

      var lorvarelGameCfgJsonF = fetchConfig(
        "tlpgame", log, analytics, geocodeF,
        _geocodeOpt => LORVARELConfigFetcher.fetchLORVARELGameCfg(
          waitForBackgroundFetchForCaching, LORVARELSettings.configurationUrls.lorvarelGame, _geocodeOpt
        )
      );

      var lorvarelCfgCachePath = LORVARELCache.pathFor(LORVARELConfigFetcher.lorvarelGameCfgVer);
      manageCache(lorvarelGameCfgJsonF, lorvarelCfgCachePath);
      stageReporting.finish(InitStageName.StartFetchConfigs);

      // The scene loads while the config fetches continue in the background.
      yield return loadMain(analytics);

      // If gameData is null the coroutine stops here: the loader scene stays loaded and onFinish
      // is never called.
      var main = FindObjectOfType<Main>();
      if (main.gameData == null) {
        Log.error($"{nameof(Main)}#{nameof(main.gameData)} is null!");
        yield break;
      }

      string noAdsSku = main.gameData.iaps.noAds.skuForPlatform(Application.platform);

      yield return mainLoaded(main, stageReporting);

      stageReporting.start(InitStageName.WaitingForConfigs);
      yield return null;

      // This is a bit of a hack - we want to figure out if we have cached a config yet
      // or not, because if we haven't - we have to wait for the config to arrive.
      if (Parts.tlpgame_config) {
        // Only evaluated when configs are fetched; otherwise the fetch futures never complete and
        // waiting would only burn the budget.
        bool gameCfgHasCache = gameCfgCachePath.exists(p => File.Exists(p));
        // Budget from configsStart: with no cached geocode and a cached config it is 10 + 3 = 13
        // seconds with the default values.
        var gameCfgMaxWaitForTime =
          (LORVARELGeocoder.cache.read.isDefined ? waitForGeocodingCachedS : waitForGeocodingNotCachedS)
          + configFetchMaxTime(gameCfgHasCache);

        // Checks once per frame; on breaking out the future may still complete later, but parsing
        // below only sees the value present now.
        while (gameConfigJsonF.value.isEmpty) {
          var elapsed = Time.realtimeSinceStartup - configsStart;
          if (elapsed <= gameCfgMaxWaitForTime) yield return null;
          else break;
        }

        reportConfigsState("game", gameConfigJsonF, gameCfgHasCache, log, analytics);
      }

      stageReporting.finish(InitStageName.WaitingForConfigs);

      stageReporting.start(InitStageName.ParsingGameConfig);
      yield return null;

      // None when the geocode future has not completed yet or produced no result.
      Option<GeocodeResult> geocodeOpt = geocodeF.value.flatten();

      // Wraps the tlpgame config as a subsystem built from the fetch (errors dropped), a cache
      // reader and a parser; the parser opens its own timing scope, reports whether a cache file
      // exists and forces a collection.
      var lorvarelCfgSubsystem =
        DelayedInitSubsystem.a(lorvarelGameCfgJsonF.dropError(),
                               () => lorvarelCfgCachePath.flatMap(path => LORVARELCache.read(path, log)),
                               cfgSrc => {
                                 timing.openScope("LORVARELConfig");
                                 var parsed = parseConfig(cfgSrc, cfg => new LORVARELConfig(cfg, geocodeOpt, noAdsSku), log);
                                 var cacheDesc =
                                   lorvarelCfgCachePath.exists(p => File.Exists(p)) ? "has-cached" : "not-cached";
                                 analytics.Event(new GAEvent(C_LOADER, "init-config-tlpgame", cacheDesc));
                                 GC.Collect();
                                 timing.closeScope();
                                 return parsed;
                               },
                               "LORVARELConfig", log);

      // Uses the fetch result only if it already succeeded, otherwise reads the cache; there is no
      // further waiting here.
      Option<ConfigJsonWithSource> gameConfigCfgSrc =
        gameCfgCachePath.flatMap(path => getOrTryRecoverFromCache(gameConfigJsonF.value, path, log));
      // Builds the flavor's config class; a missing source or a parse error falls back to the
      // flavor's default config, and an unknown flavor throws in either branch.
      GameConfigBase gameCfg =
        gameConfigCfgSrc.flatMap(cfgSrc => parseConfig(cfgSrc, cfg => {
          switch (FKRsGeneratedBuildInfo.flavor) {
            case GameFlavor.PRODUCTION:
              return (GameConfigBase) new FKRsGameConfig(cfg);
            case GameFlavor.ADVANCED:
              return new AdvancedGameConfig(cfg);
            case GameFlavor.PONY:
              return new PonyGameConfig(cfg);
            default:
              throw new ArgumentException($"Unknown game flavor: {FKRsGeneratedBuildInfo.flavor}");
          }
        }, log)).getOrElse(() => {
          switch (FKRsGeneratedBuildInfo.flavor) {
            case GameFlavor.PRODUCTION:
              return DefaultGameConfigs.fkrs;
            case GameFlavor.ADVANCED:
              return DefaultGameConfigs.advanced;
            case GameFlavor.PONY:
              return DefaultGameConfigs.pony;
            default:
              throw new ArgumentException($"Unknown game flavor: {FKRsGeneratedBuildInfo.flavor}");
          }
        });

      // A value of 0 means the LORVARELConfig subsystem is initialised during loading. Any other
      // value leaves tryInit to later level loads.
      if (gameCfg.init.initLORVARELConfigAtNthLevelLoad == 0) {
        if (log.isDebug) log.debug("Trying to init LORVARELConfig at load.");
        lorvarelCfgSubsystem.tryInit();
      }

      stageReporting.finish(InitStageName.ParsingGameConfig);

      // Remaining stages run inside the controller and share stageReporting, so they keep
      // advancing the slider and timing scopes.
      yield return InitializationController.init(
        stageReporting, main, isLevelTestMode, geocodeOpt, lorvarelCfgSubsystem, gameCfg, timing, log
      );

      stageReporting.start(InitStageName.GC);
      yield return null;

      GC.Collect();

      stageReporting.finish(InitStageName.GC);

      // Final step past all stages with the "loaded" text.
      loadProgress(texts.loaded.some());
      yield return null;

      // Closes the root scope opened at the start, reporting the overall duration.
      timing.closeScope();

      var loaderScene = SceneManager.GetSceneByName(SRScenes.Loader.name);
      SceneManager.UnloadScene(loaderScene.buildIndex);

      onFinish?.Invoke();
    }

    /// <summary>
    /// Races an Android country code against the geocoder service, stores the winner in the geocode
    /// cache, and limits the wait with a timeout that is shorter when a cached value exists. On
    /// timeout the cached value is returned instead.
    /// </summary>
    static Future<Option<GeocodeResult>> fetchGeocode(
      float waitForBackgroundFetchForCaching, float waitForCachedS,
      float waitForNotCachedS, IGAClient analytics, ILog log
    ) {
      var fetchStartTime = Time.realtimeSinceStartup;
      var geocodeCache = LORVARELGeocoder.cache;
      // Without tlpgame config the service future never completes, so only the Android path can
      // win the race.
      var geocodeServiceBackgroundF =
        Parts.tlpgame_config
          ? LORVARELGeocoder.fetch(waitForBackgroundFetchForCaching)
          : Future.unfulfilled<Either<LORVARELGeocoder.Failure, WithUrl<GeocoderServiceResult>>>();

      // Reports the outcome of the background fetch whenever it completes, including after the
      // timeout has passed.
      geocodeServiceBackgroundF.onComplete(e => {
        var time = Duration.fromSeconds(Time.realtimeSinceStartup - fetchStartTime);
        analytics.Event(new GAEvent(
          C_LOADER, "geocoding-background",
          e.fold(
            failure => "failed",
            success => success.url
          )
        ));

        e.voidFold(
          err => {
            if (log.isInfo) Log.info($"Geocoding failed in {time}: {err}");
          },
          withUrl => {
            if (log.isInfo) Log.info($"Geocoding suceeded in {time}: {withUrl}");
            analytics.Timing(new GATiming(C_LOADER, "geocoding-background", time.millis));
          }
        );
      });

      // On Android the SIM country code is used if present, else the country from the last known
      // location; on other platforms this future never completes.
      Future<string> androidCountryCodeStrF =
        Application.platform == RuntimePlatform.Android
          ? AndroidActivity.current.telephonyManager.phoneCountryIso.fold(
              () => LORVARELBridge.countryCodeFromLastKnownLocation.flatMap(
                a => a.rightValue.flatten().toFuture()
              ),
              Future.successful
            )
          : Future.unfulfilled<string>();

      // The Android result carries the zip code as a future taken from the geocoder service's
      // result.
      var androidCountryCodeF =
        androidCountryCodeStrF.map(code => new GeocodeResult(
          GeocodeResult.Source.Android, code, geocodeServiceBackgroundF.flatMap(e => e.rightValue.flatMap(
            ws => ws.value.zipCode).toFuture()
          )
        ));

      androidCountryCodeF.onComplete(res => {
        if (Log.isDebug) Log.rdebug($"Android geocoding successful: {res}");
      });

      var geocodeServiceF = geocodeServiceBackgroundF.flatMap(e => e.rightValue.map(
        withUrl => withUrl.value.toGeocodeResult
      ).toFuture());

      // Completes with whichever source finishes first.
      var geocodeBackgroundF = Future.firstOf(
        androidCountryCodeF,
        geocodeServiceF
      );

      // Writes every winning result to the cache, even one that arrives after the timeout, so a
      // later launch can use it.
      geocodeBackgroundF.onComplete(r => {
        geocodeCache.value = r.some();
        analytics.Event(new GAEvent(
          "geocode-cache-update", r.source.ToString(), r.countryCode
        ));
      });

      // Left means the wait expired and the cached value is returned; Right is the new result.
      var geocodeF = Future
        .timeout(geocodeBackgroundF, geocodeCache.value.isDefined ? waitForCachedS : waitForNotCachedS)
        .map(e => {
          var desc = geocodeCache.value.isDefined ? "cached" : "empty-cache";
          foreach (var waitTime in e.leftValue) {
            if (log.isInfo) log.info(
              $"Wait for geocoding result expired {waitTime}, using last value " +
              $"from cache: {geocodeCache.value}"
            );
            analytics.Event(new GAEvent(C_LOADER, "geocoding-timed-out", desc));
          }

          foreach (var v in e.rightValue) {
            var time = Duration.fromSeconds(Time.realtimeSinceStartup - fetchStartTime);
            analytics.Timing(new GATiming(C_LOADER, "geocoding-updated", time.millis, desc));
            analytics.Event(new GAEvent(C_LOADER, "geocoding-updated", desc));
            return e.rightValue;
          }

          return geocodeCache.value;
        });

      // Lets the debug console inspect the cache and each future's state.
      DConsole.instance.onShow += dc => {
        var registrar = dc.registrarFor("Loader Geocoding");
        registrar.register("geocodeCache", () => geocodeCache);
        registrar.register("geocodeServiceBackgroundF", () => geocodeServiceBackgroundF.ToString());

        registrar.register("androidCountryCodeF", () => androidCountryCodeF.ToString());

        registrar.register("geocodeServiceF", () => geocodeServiceF.ToString());
        registrar.register("geocodeBackgroundF", () => geocodeBackgroundF.ToString());
        registrar.register("geocodeF", () => geocodeF.ToString());
      };

      return geocodeF;
    }

    /// <summary>
    /// Waits for geocoding, then starts the fetch and logs and reports its outcome. Without tlpgame
    /// config it returns a future that never completes.
    /// </summary>
    static Future<Either<LORVARELConfigFetcher.Failure, ConfigJsonWithSource>> fetchConfig(
      string name, ILog log, IGAClient analytics,
      Future<Option<GeocodeResult>> geocodeF,
      Fn<Option<GeocodeResult>, Future<Either<LORVARELConfigFetcher.Failure, ConfigJsonWithSource>>> fetch
    ) {
      if (Parts.tlpgame_config) {
        return geocodeF.flatMap(geocodeOpt => {
          var startTime = Time.realtimeSinceStartup;
          var taskF = fetch(geocodeOpt);

          var action = $"config-{name}-background";
          taskF.onComplete(e => {
            analytics.Event(new GAEvent(
              C_LOADER, action,
              e.fold(_ => "failed", a => a.urls.reportUrl.Host)
            ));
            var time = Duration.fromSeconds(Time.realtimeSinceStartup - startTime);

            e.voidFold(fail => {
              if (log.isInfo) log.info($"Config {name} fetch failed in {time}: {fail}");
            }, t => {
              if (log.isInfo) log.info($"Config {name} fetch completed in {time}");
              analytics.Timing(new GATiming(C_LOADER, action, time.millis));
            });
          });

          return taskF;
        });
      }
      else {
        return Future.unfulfilled<Either<LORVARELConfigFetcher.Failure, ConfigJsonWithSource>>();
      }
    }

    /// <summary>
    /// Version key per flavor; it also names the cache path, so changing it also changes which
    /// cache file is read.
    /// </summary>
    static CfgVer gameCfgVer {
      get {
        switch (FKRsGeneratedBuildInfo.flavor) {
          case GameFlavor.ADVANCED:
            return new CfgVer("advanced-1");
          case GameFlavor.PONY:
            return new CfgVer("pony-1");
          default:
            return new CfgVer("fkrs-2");
        }
      }
    }

    /// <summary>
    /// Sends one of "success", "failure" or "timeout" (future still empty) with a cache suffix,
    /// e.g. "timeout-not-cached".
    /// </summary>
    static void reportConfigsState(
      string name,
      Future<Either<LORVARELConfigFetcher.Failure, ConfigJsonWithSource>> configF, bool hasCached,
      ILog log, IGAClient analytics
    ) {
      string desc =
        configF.value.fold("timeout", e => e.fold(_ => "failure", _ => "success"))
        + (hasCached ? "-has-cached" : "-not-cached");
      analytics.Event(new GAEvent(C_LOADER, $"init-config-{name}", desc));

      if (log.isInfo) {
        string str = configF.value.fold(
          "not loaded",
          e => e.fold(err => $"error: {err}", _ => "loaded")
        );
        log.info($"Config {name}: {str}");
      }
    }

    /// <summary>
    /// A successful fetch wins; a failed or still-pending fetch falls back to the cache file.
    /// </summary>
    static Option<ConfigJsonWithSource> getOrTryRecoverFromCache(
      Option<Either<LORVARELConfigFetcher.Failure, ConfigJsonWithSource>> configOpt,
      PathStr cachePath, ILog log
    ) {
      foreach (var e in configOpt)
      foreach (var cfgSrc in e.rightValue)
        return cfgSrc.some();

      return LORVARELCache.read(cachePath, log);
    }

    /// <summary>
    /// Parse errors are logged with the config's report URL and version, and yield None.
    /// </summary>
    static Option<A> parseConfig<A>(
      ConfigJsonWithSource cfgSrc, Fn<IConfig, A> reader, ILog log
    ) {
      var res = LORVARELConfigCreator.apply(
        cfgSrc,
        new ConfigParser<A>(
          cfg => cfg.tryRead(() => reader(cfg))
        )
      );

      foreach (var err in res.leftValue) {
        log.error(
          $"Error while reading config from {cfgSrc.urls.reportUrl} {cfgSrc.version}: {err}"
        );
      }
      var opt = res.rightValue;
      foreach (var v in opt) {
        if (log.isVerbose)
          log.verbose($"Config {typeof(A)} {cfgSrc.version} from {cfgSrc.urls.fetchUrl} read: {v}");
        else if (log.isDebug)
          log.debug($"Config {typeof(A)} {cfgSrc.version} from {cfgSrc.urls.fetchUrl} read");
      }
      return opt;
    }

    /// <summary>
    /// Loads the main scene additively, moving the slider and sending timed progress events along
    /// the way.
    /// </summary>
    IEnumerator loadMain(IGAClient analytics) {
      status.text = texts.loadingMainScene;
      yield return null;

      var startTime = Time.realtimeSinceStartup;
      Fn<Duration> elapsed = () => Duration.fromSeconds(Time.realtimeSinceStartup - startTime);

      timedEvent("Progress 0%", elapsed(), analytics);

      var sceneLoading = SceneManager.LoadSceneAsync(mainScene.sceneName, LoadSceneMode.Additive);

      var progressEventIdx = 0;
      // The inner loop lets several thresholds crossed in one frame each send their event in
      // order.
      while (!sceneLoading.isDone) {
        while (
          progressEventIdx < eventsOnProgress.Length &&
          sceneLoading.progress >= eventsOnProgress[progressEventIdx]
        ) {
          timedEvent(
            $"Progress {Mathf.RoundToInt(eventsOnProgress[progressEventIdx] * 100)}%", elapsed(), analytics
          );
          progressEventIdx++;
        }
        sceneLoadProgress(sceneLoading.progress);
        yield return null;
      }

      timedEvent("Progress 100%", elapsed(), analytics);
    }

    /// <summary>
    /// Engine-level setup that needs objects from the main scene, run as its own reported stage.
    /// </summary>
    static IEnumerator mainLoaded(Main main, StageReporting<InitStageName> stageReporting) {
      stageReporting.start(InitStageName.MiscInit);
      yield return null;

      Application.targetFrameRate = 60;

      WaterSplash.init(main.splashGo, main.smokeGo);

      AudioPlayer.init(new AudioPlayer(main.audioBinding));

      main.rateUs.init();

      initGiftiz();

      stageReporting.finish(InitStageName.MiscInit);
    }

    /// <summary>
    /// Returns the first configured text for the stage, or None so the status label keeps its text.
    /// </summary>
    Option<string> stageNameToText(InitStageName name) =>
      texts.stageTexts.collectFirst(
        t => (t.stage == name).opt(t.text)
      );

    static void initGiftiz() {
    }

    /// <summary>
    /// Clamps so that start never exceeds end: start .8 and end .6 become .6 and .6.
    /// </summary>
    public void OnValidate() {
      sceneLoadStart = Math.Min(sceneLoadStart, sceneLoadEnd);
      sceneLoadEnd = Math.Max(sceneLoadStart, sceneLoadEnd);
    }
  }
}
