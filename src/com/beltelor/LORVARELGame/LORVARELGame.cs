/*
 * Bootstraps the shared game services in a fixed order inside one constructor. It applies the log
 * level, forces error reporting to start, locks screen orientation, builds analytics, then builds
 * billing with that analytics client, then adds debug console pages, and finally hooks app pause.
 * Each setup stage runs inside a named timing scope. Static helpers fade the global audio volume
 * and show a persistent input-blocking overlay from reactive streams. The nested structs carry the
 * analytics and error-reporting settings read elsewhere.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Logger.Reporting;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Android.Bindings;
using JetBrains.Annotations;
using UnityEngine;
using Coroutine = com.beltelor.LORVARELLib.Concurrent.Coroutine;

namespace com.beltelor.LORVARELGame {
    public class LORVARELGame {
        /// <summary>
        /// Set to "editor" in the editor, the Android activity's version name on Android, and null
        /// on any other platform.
        /// </summary>
        public static readonly string appVersion = UnityEngine.Application.isEditor ? 
            "editor" :
            UnityEngine.Application.platform == RuntimePlatform.Android ?
            AndroidActivity.versionName : null;

        /// <summary>
        /// Persisted player preference, false until set from the debug console's ads page.
        /// </summary>
        public static readonly PrefVal<bool> adNetworkLogging =
            PrefVal.player.boolean("LORVARELGame_adNetworkLogging", false);

        /// <summary>
        /// -1 matches Unity's SleepTimeout.NeverSleep value.
        /// </summary>
        public const int DEFAULT_SLEEP_TIMEOUT = -1;

        static LORVARELGame() {
            Log.info("App version: " + appVersion);
        }

        public readonly IGAClient analytics;

        public readonly bool portrait;
        public readonly ScreenOrientation[] screenOrientations;

        public LORVARELGame(
            bool portrait, Future<LORVARELConfig> configuration,
            TLPIAB.InitData iabOpts, IGAClient baseAnalytics,
            ITiming timing, ImmutableArray<string> skus,
            int sleepTimeout = DEFAULT_SLEEP_TIMEOUT
        ) {
            // Applies a stored log level only if one exists, and does so before anything else
            // logs.
            foreach (var f in ReadLogLevel.level.value) Log.defaultLogger.level = f;
            // Runs the error reporting static constructor at this point, so that errors from the
            // steps below can be reported.
            LORVARELErrorReporting.init();

            this.portrait = portrait;
            // Lists the orientations allowed in the chosen mode: two for portrait, three for
            // landscape.
            screenOrientations = portrait ?
                new[] {ScreenOrientation.Portrait, ScreenOrientation.PortraitUpsideDown} :
                new[]   {ScreenOrientation.Landscape, ScreenOrientation.LandscapeLeft, ScreenOrientation.LandscapeRight};
                
            // The autorotate flags follow the same split, so rotation never leaves the chosen
            // mode.
            Screen.autorotateToLandscapeLeft = !portrait;
            Screen.autorotateToLandscapeRight = !portrait;
            Screen.autorotateToPortrait = portrait;
            Screen.autorotateToPortraitUpsideDown = portrait;
            Screen.sleepTimeout = sleepTimeout;

            // GA
            timing.openScope("analytics");
            // Wraps the base client together with the still-pending configuration; the result is
            // used by billing and by the debug sequence.
            analytics = new LORVARELAnalytics(baseAnalytics, configuration);
            timing.closeScope();
            
            // IAB
            timing.openScope("iab");
            // Needs analytics to exist first, so this step must stay after the analytics step.
            iab = TLPIAB.create(analytics, iabOpts, skus);
            timing.closeScope();

            // Setup Debug console data
            timing.openScope("dconsole");
            // Runs each time the console is shown, so the values below are read fresh and the
            // registrations are rebuilt on every show.
            DConsole.instance.onShow += dc => {
                var main = dc.registrarFor("LORVARELGame");

                main.register("App Version", () => appVersion);
                main.register("LORVARELConfig Version", () => LORVARELConfig.version);
                main.register("Analytics ID", () => LORVARELGameAnalytics.clientId);
                main.register("Config geocoding result",
                    () => {
                        return configuration.value.flatMap(r => r.geocodeResult);
                    }
                );
                // Each show gets a fresh counter. Starting at 5, every press decrements it: the
                // 1st press replies "4 more times", and the 5th press reaches 0, erases all
                // PlayerPrefs and resets the counter to 5.
                var deletePlayerPrefsCountdown = 5;
                main.register("Clear PlayerPrefs",
                    () => {
                        deletePlayerPrefsCountdown--;
                        if (deletePlayerPrefsCountdown == 0) {
                            PlayerPrefs.DeleteAll();
                            deletePlayerPrefsCountdown = 5;
                            return "PlayerPrefs erased";
                        }
                        else {
                            return $"Press me {deletePlayerPrefsCountdown} more times to erase.";
                        }
                    }
                );

                // Ads debugging options
                var ads = dc.registrarFor($"{nameof(LORVARELGame)} - Ads");
                ads.register("adNetworkLogging?", () => adNetworkLogging.value);
                foreach (var v in DConsole.bools) {
                    // Each button stores its own bool, so one button writes true and the other
                    // writes false.
                    var localV = v;
                    ads.register($"adNetworkLogging={v}", () => adNetworkLogging.value = localV);
                }

                ads.register("enableAllAdNetworks?", () => 
                    AdNetworkProvider.enableAllAdNetworks
                );
                foreach (var v in DConsole.bools) {
                    var localV = v;
                    ads.register($"enableAllAdNetworks={v}", () => 
                        AdNetworkProvider.enableAllAdNetworks.value = localV
                    );
                }
            };

            // Android debugging options
            if (UnityEngine.Application.platform == RuntimePlatform.Android) {
                // Registered only on Android, because it reads the activity's telephony manager
                // and install referrer.
                DConsole.instance.onShow += dc => {
                    var android = dc.registrarFor("Android");
                    var tm = AndroidActivity.current.telephonyManager;
                    android.register("SIM Country code", () => tm.simCountryIso);
                    android.register("Network Country code", () => tm.networkCountryIso);
                    android.register("Phone Type", () => tm.phoneType);
                    android.register("Phone Country code", () => tm.phoneCountryIso);
                    android.register(
                        "Last Known Location Country Code",
                        () => LORVARELBridge.countryCodeFromLastKnownLocation
                    );
                    android.register(
                        "Install Referrer",
                        () => AndroidActivity.installReferrer
                    );
                    android.register(
                        $"Install {nameof(GAReferrer)}",
                        () => AndroidActivity.installReferrer.map(GAReferrer.fromQueryString)
                    );
                };
            }

            // Sequence registration
            var seq = DConsole.registerDebugSequence(null, 2, 2, new[] {0, 1, 3, 1, 0, 2, 3, 2, 3});
            // Each completed sequence logs a message and sends a "DConsole"/"invoked" analytics
            // event.
            seq.subscribe(delegate {
                if (Log.isInfo) Log.info("Debug console sequence invoked");
                analytics.Event(new GAEvent("DConsole", "invoked"));
            });
            if (Log.isInfo) Log.info("Debug console sequence registered.");
            timing.closeScope();

            // subscribe for pause events
            ASync.onAppPause.subscribe(OnApplicationPause);
            // Called once by hand so the navigation bar is also hidden at startup, not only after
            // the app resumes.
            OnApplicationPause(false);
        }

        /// <summary>
        /// Settings used to build the analytics client: all three arguments are marked not-null.
        /// </summary>
        public struct AnalyticsData {
            public readonly string[] trackingIds;
            public readonly string applicationName;
            public readonly string applicationVersion;

            public AnalyticsData([NotNull] string[] trackingIds, [NotNull] string applicationName, [NotNull] string applicationVersion) {
                this.trackingIds = trackingIds;
                this.applicationName = applicationName;
                this.applicationVersion = applicationVersion;
            }
        }

        /// <summary>
        /// A missing DSN means no reporter is registered. onlySendUniqueErrors is passed only to
        /// the sending reporter.
        /// </summary>
        public struct ErrorReportingData {
            public readonly ErrorReporter.AppInfo appInfo;
            public readonly Option<SentryAPI.DSN> sentryDsn;
            public readonly bool onlySendUniqueErrors;

            public ErrorReportingData(
                ErrorReporter.AppInfo appInfo, Option<SentryAPI.DSN> sentryDsn, bool onlySendUniqueErrors
            ) {
                this.appInfo = appInfo;
                this.sentryDsn = sentryDsn;
                this.onlySendUniqueErrors = onlySendUniqueErrors;
            }
        }

        /// <summary>
        /// Keeps the volume before the latest fade and that fade's coroutine. Each change stops the
        /// running fade and starts a 0.2 s fade: to 0 when disabled, otherwise to the stored
        /// volume, or to 1 if none is stored. Example: at volume 0.8, true stores (0.8, fade→0); a
        /// later false fades back to 0.8.
        /// </summary>
        public static void disableGameSound(LORVARELLib.Reactive.IObservable<bool> disabledObs) {
            var coroutineData = F.none<Tpl<float, Coroutine>>();
            disabledObs.subscribe(disabled => {
                if (Log.isDebug) Log.rdebug($"Disable Game Sound change: disabled={disabled}");

                coroutineData.each(t => {
                    t._2.stop();
                });

                var currentLevel = AudioListener.volume;
                var coroutine = ASync.StartCoroutine(soundCoroutine(
                    0.2f, disabled ? 0f : coroutineData.fold(1f, t => t._1
                )));
                coroutineData = F.t(currentLevel, coroutine).some();
            });
        }

        /// <summary>
        /// Interpolates from the current volume to the target over real time, so time scale does
        /// not affect it. Example: halfway through 0.2 s, the volume is the midpoint. It steps once
        /// per frame, then sets the exact target after the loop.
        /// </summary>
        static IEnumerator soundCoroutine(float durationS, float targetLevel) {
            var startLevel = AudioListener.volume;
            var startTime = Time.realtimeSinceStartup;
            var endTime = startTime + durationS;
            for (var t = startTime; t < endTime; t = Time.realtimeSinceStartup) {
                AudioListener.volume = Mathf.Lerp(
                    startLevel,
                    targetLevel,
                    Mathf.InverseLerp(startTime, endTime, t)
                );
                yield return null;
            }
            AudioListener.volume = targetLevel;
        }

        public static void disableUIInput(LORVARELLib.Reactive.IObservable<Option<BlockUI>> disabledObs) {
            // Loaded from Resources and kept across scene loads, so a single overlay serves every
            // scene.
            var blockUI = UnityEngine.Object.Instantiate(Resources.Load<LORVARELGameBlockUI>("LORVARELGame BlockUI"));
            UnityEngine.Object.DontDestroyOnLoad(blockUI.gameObject);
            // Start off invisible
            blockUI.gameObject.SetActive(false);
            disabledObs.subscribe(disabled => {
                if (Log.isDebug) Log.rdebug($"Disable UI Input change: disabled={disabled}");
                // Some shows the overlay and None hides it. The spinner is only updated while the
                // overlay is shown.
                blockUI.gameObject.SetActive(disabled.isDefined);
                disabled.each(cfg => {
                    blockUI.spinner.gameObject.SetActive(cfg.showSpinner);
                });
            });
        }

        /// <summary>
        /// Only a resume re-hides the navigation bar; pausing does nothing.
        /// </summary>
        void OnApplicationPause(bool paused) {
            if (!paused) {
                // hack, because sometimes immersive mode does not show up.
                AndroidView.hideNavigationBar(LORVARELSettings.androidUseStableLayout);
            }
        }

        /// <summary>
        /// False on every platform except iPhone and Android. On those two it is true only when the
        /// billing-support value, once flattened, holds something.
        /// </summary>
        public bool canPurchaseNoAds {
            get {
                switch (UnityEngine.Application.platform) {
                    case RuntimePlatform.IPhonePlayer:
                    case RuntimePlatform.Android:
                        // its supported only if we know that billing is supported.
                        return iab.billingSupported.value.flatten().isDefined;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Assigned in the constructor after analytics is built.
        /// </summary>
        public readonly ITLPIAB iab;
    }
}
