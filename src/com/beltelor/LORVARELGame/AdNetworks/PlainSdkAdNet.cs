/*
 * Builds Android-only providers for the networks served through one shared ad SDK. The initializer
 * opens a session named after the network with its app key from config. Each enabled ad kind gets
 * its own ad object from that session, loaded at once and loaded again after each close. Rewarded
 * ads and offerwalls keep a reactive flag that turns true on load and false after a successful
 * show.
 */
using System;
using AdSdk;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>
  /// The networks served through the plain ad SDK: a session started with the network's app key, and
  /// each enabled ad kind loaded ahead and loaded again after it closes.
  /// </summary>
  class PlainSdkAdNet : AdNetworkProviderHelpers {
    public class Data {
      public readonly LORVARELConfig cfg;
      public readonly AdSdkSession session;

      public Data(LORVARELConfig cfg, AdSdkSession session) {
        this.cfg = cfg;
        this.session = session;
      }
    }

    public static AdNetworkProvider.IFactory factory(
      AdNetwork network, Fn<LORVARELConfig, string> appKey,
      bool banners = false, bool interstitials = false, bool incentivized = false,
      Fn<Data, LorvarelOfferwall> offerwall = null
    ) => new AdNetworkProvider.Factory<Data>(
      network, new[] {RuntimePlatform.Android},
      initData => createData(new Data(initData.cfg, new AdSdkSession(network.name(), appKey(initData.cfg)))),
      banners ? (d, _) => banner(network, d.session) : (AdNetworkProvider.Factory<Data>.CreateBannerFns) null,
      interstitials ? d => interstitial(network, d.session) : (Fn<Data, InterstitialFns>) null,
      incentivized ? d => rewarded(network, d.session) : (Fn<Data, IncentivizedFns>) null,
      offerwall
    );

    static BannerFns banner(AdNetwork network, AdSdkSession session) {
      var ad = session.ad(AdKind.Banner);
      ad.load();
      return new BannerFns(network, new ShowBannerFn(() => {
        // Reports success when the banner is already up or shows now. Otherwise it starts a new
        // load and reports failure, so the rotation moves to the next network.
        if (ad.showing || ad.show()) return true;
        ad.load();
        return false;
      }), new HideBannerFn(ad.hide));
    }

    static InterstitialFns interstitial(AdNetwork network, AdSdkSession session) {
      var ad = session.ad(AdKind.Interstitial);
      ad.onClosed += _ => ad.load();
      ad.load();
      return new InterstitialFns(
        network, new RefreshInterstitialFn(ad.load), new ShowInterstitialFn(() => Future.successful(ad.show()))
      );
    }

    static IncentivizedFns rewarded(AdNetwork network, AdSdkSession session) {
      var ad = loaded(session, AdKind.Rewarded, out var available);
      // The close handler removes itself before completing, so each show completes its promise at
      // most once and handlers do not pile up.
      return new IncentivizedFns(network, available, new InternalShowIncentivizedFn(() => Future<bool>.async(p => {
        Action<bool> onClosed = null;
        onClosed = completed => {
          ad.onClosed -= onClosed;
          p.complete(completed);
        };
        // The handler is attached before show so a close raised during show is not missed. A
        // failed show detaches it and completes false.
        ad.onClosed += onClosed;
        // available stays false until the reload started on close finishes loading.
        if (ad.show()) available.value = false;
        else {
          ad.onClosed -= onClosed;
          p.complete(false);
        }
      })));
    }

    /// <summary>The game's own button opens the network's offerwall.</summary>
    public static LorvarelOfferwall gameHandledOfferwall(AdNetwork network, AdSdkSession session) {
      var ad = loaded(session, AdKind.Offerwall, out var ready);
      return new LorvarelOfferwall(new GameHandledOfferwallFns(network, ready, () => {
        // ready stays false after a show until the reload after close finishes.
        if (ad.show()) ready.value = false;
      }).left().r<SdkHandledOfferwallFns>());
    }

    /// <summary>The SDK's own panel shows while enabled, from when it has loaded.</summary>
    public static LorvarelOfferwall sdkHandledOfferwall(AdNetwork network, AdSdkSession session) {
      // The panel is a banner-kind ad. The enabled flag lets it show as soon as it loads when the
      // game enabled it before loading finished.
      var panel = session.ad(AdKind.Banner);
      var enabled = false;
      panel.onLoaded += () => { if (enabled) panel.show(); };
      panel.load();
      return new LorvarelOfferwall(new SdkHandledOfferwallFns(
        network,
        () => { enabled = true; panel.show(); },
        () => { enabled = false; panel.hide(); }
      ).right().l<GameHandledOfferwallFns>());
    }

    /// <summary>A full screen ad kept loaded; `ready` turns true each time it has loaded.</summary>
    static Ad loaded(AdSdkSession session, AdKind kind, out IRxRef<bool> ready) {
      var ad = session.ad(kind);
      // The local copy is needed because a lambda cannot capture an out parameter.
      var isReady = ready = RxRef.a(false);
      ad.onLoaded += () => isReady.value = true;
      ad.onClosed += _ => ad.load();
      ad.load();
      return ad;
    }
  }
}
