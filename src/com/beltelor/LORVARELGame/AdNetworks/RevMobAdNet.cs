/*
 * Plugs RevMob into the game's ad provider system as a factory that works only on Android. The
 * initializer builds a persistent callback listener, starts a RevMob session with the configured
 * app id, and bundles the config, session and listener into RevMobFactoryData. The banner,
 * interstitial and incentivized builders each receive that shared data. Each one subscribes to the
 * listener's events, waits for sessionStarted to complete before creating its first ad, and keeps
 * local flags that its returned show, hide and refresh functions read and reset.
 */
using System;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using com.beltelor.LORVARELLib.Concurrent;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELGame.AdNetworks {
    class RevMobAdNet : AdNetworkProviderHelpers {
        public const AdNetwork NETWORK = AdNetwork.RevMob;

        /// <summary>
        /// Shared state handed from the initializer to every ad builder; each builder subscribes
        /// its own handlers to the same callbacks instance.
        /// </summary>
        internal struct RevMobFactoryData {
            public readonly RevMobCfg config;
            public readonly RevMob revmob;
            public readonly RevMobCallbacks callbacks;

            public RevMobFactoryData(RevMobCfg config, RevMob revmob, RevMobCallbacks callbacks) {
                this.config = config;
                this.revmob = revmob;
                this.callbacks = callbacks;
            }
        }

        public static readonly AdNetworkProvider.Factory<RevMobFactoryData> factory =
            new AdNetworkProvider.Factory<RevMobFactoryData>(
                AdNetwork.RevMob, new [] { RuntimePlatform.Android },
                // Initializer
                initData => {
                    var config = initData.cfg;
                    var listenerObj = new GameObject("RevMob Callbacks Listener");
                    var callbacksListener = listenerObj.AddComponent<RevMobCallbacks>();
                    // The listener object survives scene loads. RevMob.Start receives only its
                    // name, so the object must already exist under that name before the session
                    // starts.
                    GameObject.DontDestroyOnLoad(listenerObj);
                    var revmob = RevMob.Start(new Dictionary<string, string> {
                        { "Android", config.revmob.appId }
                    }, listenerObj.name);
                    DConsole.instance.onShow += () => { };
                    return createData(
                        new RevMobFactoryData(config.revmob, revmob, callbacksListener)
                    );
                },
                // Create banner
                (data, type) => {
                    // These flags are captured by the closures below. hasBanner gates whether Show
                    // reports success, and bannerFailed triggers one retry on the next Show call.
                    bool hasBanner = false;
                    bool bannerFailed = false;
                    data.callbacks.bannerReceived.subscribe(_ => hasBanner = true);
                    data.callbacks.bannerFailed.subscribe(_ => bannerFailed = true);

                    var rect = rectSolver(type, data.config);
                    if (Log.isDebug) Log.rdebug($"Creating revmob banner for {type}");
                    var bannerOpt = F.none<RevMobBanner>();
                    // Every creation replaces bannerOpt, so Show and Hide always act on the most
                    // recently created banner.
                    Fn<RevMobBanner> createBanner = () => {
                        var banner = data.revmob.CreateBanner((int)rect.xMin, (int)rect.yMin, (int)rect.width, (int)rect.height);
                        bannerOpt = banner.some();
                        return banner;
                    };
                    // The first banner is created only once the session has started. Until then
                    // bannerOpt is none, so the Show and Hide loops do nothing and Show returns
                    // false.
                    data.callbacks.sessionStarted.onComplete(_ => {
                        var banner = createBanner();
                        if (Log.isDebug) Log.rdebug($"RevMob banner for {type} created: {banner}");
                        DConsole.instance.onShow += () => banner.Hide();
                    });
                    return new BannerFns(
                        AdNetwork.RevMob,
                        new ShowBannerFn(() => {
                            // Show returns true only after bannerReceived has fired. After a
                            // failure, the first Show clears the flag, starts a new banner and
                            // still returns false, so a caller retrying later sees the result.
                            if (hasBanner) {
                                foreach (var banner in bannerOpt) banner.Show();
                                return true;
                            }
                            if (bannerFailed) {
                                bannerFailed = false;
                                createBanner();
                            }
                            return false;
                        }),
                        new HideBannerFn(() => {
                            // With reloading enabled, hasBanner is reset so Show returns false
                            // until the freshly created banner fires bannerReceived again.
                            if (data.config.reloadBannerOnHide) {
                                foreach (var banner in bannerOpt) banner.Release();
                                hasBanner = false;
                                createBanner();
                            } else {
                                foreach (var banner in bannerOpt) banner.Hide();
                            }
                        })
                    );
                },
                // Create interstitial
                (data) => {
                    // RevMob doesn't reload interstitial on dismiss, so we
                    // refresh it ourselves.
                    var interstitialReady = false;
                    // This flag is set by a load failure or by a successful show. Only the refresh
                    // function acts on it.
                    var interstitialNeedsRefresh = false;
                    data.callbacks.interstitialReceived.subscribe(_ => interstitialReady = true);
                    data.callbacks.interstitialFailed.subscribe(_ => interstitialNeedsRefresh = true);
                    var interstitialOpt = F.none<RevMobFullscreen>();
                    data.callbacks.sessionStarted.onComplete(_ => interstitialOpt = data.revmob.CreateFullscreen().some());
                    var refreshInterstitialFn = new RefreshInterstitialFn(() => {
                        // Refresh does nothing unless flagged. Otherwise it clears the flag,
                        // releases the old fullscreen and creates a new one, so repeated refresh
                        // calls create at most one new ad per flag.
                        if (!interstitialNeedsRefresh) return;
                        interstitialNeedsRefresh = false;
                        foreach (var interstitial in interstitialOpt) interstitial.Release();
                        interstitialOpt = data.revmob.CreateFullscreen().some();
                    });
                    return new InterstitialFns(
                        AdNetwork.RevMob,
                        refreshInterstitialFn,
                        new ShowInterstitialFn(() => {
                            // Showing consumes readiness. The next Show returns false until
                            // interstitialReceived fires for the refreshed ad.
                            if (interstitialReady) {
                                foreach (var interstitial in interstitialOpt) interstitial.Show();
                                interstitialReady = false;
                                // We need this because interstitial isn't prepared on first press with
                                // foreground app?
                                interstitialNeedsRefresh = true;
                                return Future.successful(true);
                            } else {
                                return Future.successful(false);
                            }
                        })
                    );
                },
                // Create incentivized
                (data) => {
                    // Availability is a reactive ref passed into IncentivizedFns, so changes to
                    // the value can be observed outside this builder.
                    var hasRewarded = RxRef.a(false);

                    data.callbacks.incentivizedReceived.subscribe(_ => hasRewarded.value = true);
                    RevMobFullscreen rewarded = null;
                    // rewarded stays null until the session starts, so the show function must not
                    // run before sessionStarted completes.
                    data.callbacks.sessionStarted.onComplete(_ => rewarded = data.revmob.CreateRewardedVideo());

                    return new IncentivizedFns(
                        AdNetwork.RevMob,
                        hasRewarded,
                        new InternalShowIncentivizedFn(() => {
                            // The future is taken from incentivizedFinished before the video is
                            // shown, so the finish event fired by this showing can complete it.
                            var whenClosed = data.callbacks.incentivizedFinished.toFuture().map(_ => true);
                            rewarded.ShowRewardedVideo();

                            // The ad is marked unavailable at once, and the next rewarded video is
                            // requested right after showing. hasRewarded becomes true again only
                            // on the next incentivizedReceived.
                            hasRewarded.value = false;
                            rewarded = data.revmob.CreateRewardedVideo();
                            // All rewarded need reward, so return true.
                            return whenClosed;
                        })
                    );
                },
                null
            );

        /// <summary>
        /// Maps a banner position to its configured rectangle. For example, Bottom yields
        /// config.bottomBannerRect. Any other type throws ArgumentException through F.throws.
        /// </summary>
        static Rect rectSolver(BannerCfg.Type type, RevMobCfg config) {
            switch (type) {
                case BannerCfg.Type.Bottom:
                    return config.bottomBannerRect;
                case BannerCfg.Type.Top:
                    return config.topBannerRect;
                default:
                    return F.throws<Rect>(new ArgumentException("Unknown banner type: " + type));
            }
        }
    }
}
