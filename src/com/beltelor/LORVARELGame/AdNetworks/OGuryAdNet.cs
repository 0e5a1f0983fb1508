/*
 * Registers an Android-only interstitial ad provider backed by WPresage. The factory's init step
 * initializes the SDK, may schedule repeated EULA prompts, creates one shared OGuryAdListener,
 * adds debug-console actions, and packs the config, listener and analytics client into
 * FactoryData. The show function turns the listener's found and not-found callbacks into a
 * Future<bool>, with a timeout that sends an analytics event and resolves false. Refresh does
 * nothing.
 */
using System;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Android.Ads;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Filesystem;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  class OGuryAdNet : AdNetworkProviderHelpers {
    public const AdNetwork NETWORK = AdNetwork.OGury;

    struct FactoryData {
      public readonly OGuryCfg cfg;
      public readonly OGuryAdListener listener;
      public readonly IGAClient analytics;

      public FactoryData(OGuryCfg cfg, OGuryAdListener listener, IGAClient analytics) {
        this.cfg = cfg;
        this.listener = listener;
        this.analytics = analytics;
      }
    }

    public static readonly AdNetworkProvider.IFactory factory =
      new AdNetworkProvider.Factory<FactoryData>(
        NETWORK, new[] {RuntimePlatform.Android},
        initData => {
          var cfg = initData.cfg;
          WPresage.Initialize();

          if (Log.isDebug) Log.rdebug($"Showing OGury EULA at init = {cfg.ogury.eulaAtInit}");
          if (cfg.ogury.eulaAtInit) {
            // i takes the values 1, 3, …, 19, so showEula is scheduled ten times, at delays 1
            // through 19.
            for (var i = 1; i <= 20; i += 2) {
              ASync.WithDelay(i, WPresage.showEula);
            }
          }

          var listener = new OGuryAdListener();

          if (LORVARELGame.adNetworkLogging.value) {
            listener.onAdFound += logger0(NETWORK, "onAdFound");
            listener.onAdClosed += logger0(NETWORK, "onAdClosed");
            listener.onAdNotFound += logger0(NETWORK, "onAdNotFound");
          }

          // Runs each time the console is shown, adding entries that use the same listener as real
          // ad requests.
          DConsole.instance.onShow += dc => {
            var consoleReg = dc.registrarFor(NETWORK.ToString());
            consoleReg.register("Show Interstitial", () => showInterstitial(listener));
            consoleReg.register("Show EULA", WPresage.showEula);
          };

          return createData(new FactoryData(cfg.ogury, listener, initData.analytics));
        },
        null,
        data => new InterstitialFns(
          NETWORK, 
          new RefreshInterstitialFn(() => {}),
          new ShowInterstitialFn(
            () => Future<bool>.async((promise, future) => {
              // The timeout and the listener can both fire for one request, so tryComplete is used
              // and the first signal decides the result.
              Action onAdFound = () => promise.tryComplete(true);
              Action onAdNotFound = () => promise.tryComplete(false);

              ASync.WithDelay(data.cfg.maxWaitForAdSeconds, () => {
                data.analytics.Event(new GAEvent(
                  "ogury", "fetch-expired", data.cfg.maxWaitForAdSeconds.ToString()
                ));
                onAdNotFound();
              });

              data.listener.onAdFound += onAdFound;
              data.listener.onAdNotFound += onAdNotFound;
              showInterstitial(data.listener);

              // The listener is shared by every show call, so these handlers are removed once this
              // future settles; otherwise they would pile up and react to later requests.
              future.onComplete(_ => {
                data.listener.onAdFound -= onAdFound;
                data.listener.onAdNotFound -= onAdNotFound;
              });
            })
          )
        ),
        null, null
      );

    public static void showInterstitial(WPresage.IADHandler listener) {
      WPresage.AdToServe("interstitial", listener);
    }
  }

  /// <summary>
  /// Relays WPresage's ad callbacks as C# events through BaseAdListener.invoke.
  /// </summary>
  class OGuryAdListener : WPresage.IADHandler {
    public event Action onAdNotFound, onAdFound, onAdClosed;

    public void OnAdNotFound() { BaseAdListener.invoke(onAdNotFound); }

    public void OnAdFound() { BaseAdListener.invoke(onAdFound); }

    public void OnAdClosed() { BaseAdListener.invoke(onAdClosed); }
  }
}
