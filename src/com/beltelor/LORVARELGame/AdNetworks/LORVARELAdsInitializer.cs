/*
 * Builds the game's ads object: it starts the ad network providers, then rotates banners,
 * interstitials and rewarded ads across them in each emitter's order. Each request walks at most
 * one round of networks and skips those without a provider or without that ad kind. The Ads object
 * holds the interstitial cooldown, the loading flag, the shown banner and a suicided flag. The
 * no-ads purchase stream sets that flag, which stops banners, interstitials and refresh and gates
 * the offerwall.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public static class LORVARELAdsInitializer {
    /// <summary>
    /// In the editor the given fake is the ads object. Elsewhere every network whose factory sets it
    /// up on this platform becomes a provider. When the config never enables ads only the forced
    /// networks start and no ad shows; a bought no-ads turns the ads off (suicide), at once or when
    /// it is bought.
    /// </summary>
    public static LORVARELAds initialize(
      LORVARELConfig cfg, IGAClient analytics, ITLPIAB iab, ITiming timing, LORVARELAds editorImpl = null
    ) {
      if (editorImpl != null) return editorImpl;
      // This is true when ads would be off even without a no-ads purchase, as with
      // AdsEnabledWhen.Never.
      var never = !cfg.adsEnabledWhen.adsEnabled(false);
      var deps = new AdNetworkProvider.FactoryInitDependencies(cfg, analytics);
      var providers = new Dictionary<AdNetwork, IAdNetworkProvider>();
      foreach (var factory in AdNetworkProvider.factories) {
        if (never && !cfg.forceInitAdNetworks.networks.Contains(factory.adNetwork)) continue;
        timing.openScope(factory.adNetwork.ToString());
        // A later provider for the same network replaces an earlier one, and the timing scope
        // wraps each factory's start.
        foreach (var provider in factory.create(deps)) providers[provider.network] = provider;
        timing.closeScope();
      }
      var ads = new Ads(cfg, providers, never);
      // Runs on every no-ads value. With IfNotPurchased a true value turns ads off, with Never any
      // value does, and suicide ignores repeats.
      cfg.iapData.noAdsPurchased(iab).subscribe(noAds => {
        if (!cfg.adsEnabledWhen.adsEnabled(noAds)) ads.suicide();
      });
      return ads;
    }

    /// <summary>Steps through an emitter's networks in carousel order, from where it last stopped.</summary>
    class Rotation {
      readonly IEnumerator<AdNetwork> networks;
      public readonly int round;

      public Rotation(AdNetworkEmitter emitter) {
        networks = emitter.startIndex.GetEnumerator(emitter);
        // One round is the sum of the emitter's counts with negatives taken as zero, so counts 2,
        // 1 and -1 give 3.
        round = emitter.itemsWithCounts.Sum(t => Math.Max(0, t._2));
      }

      /// <summary>
      /// Returns none once the enumerator runs out, so a finite carousel can end a round early.
      /// </summary>
      public Option<AdNetwork> next() => networks.MoveNext() ? networks.Current.some() : F.none<AdNetwork>();

      /// <summary>The first of at most one round of networks for which `f` gives some.</summary>
      public Option<A> first<A>(Fn<AdNetwork, Option<A>> f) {
        for (var i = 0; i < round; i++) {
          var res = next().flatMap(f);
          if (res.isDefined) return res;
        }
        return F.none<A>();
      }
    }

    class Ads : LORVARELAds {
      readonly IDictionary<AdNetwork, IAdNetworkProvider> providers;
      readonly bool never;
      readonly Option<InterstitialsCfg> interstitialsCfg;
      readonly Option<Rotation> banners, interstitials, incentivized;
      readonly IRxRef<bool> _interstitialLoading = RxRef.a(false), _suicided = RxRef.a(false);
      readonly bool offerwallOffWithAds;
      /// <summary>
      /// The real time in seconds before which showInterstitial shows nothing. It is set from the
      /// first delay, then from the cooldown after each shown ad.
      /// </summary>
      float nextInterstitialAt;
      Option<BannerFns> shownBanner;

      public IRxVal<bool> interstitialLoading => _interstitialLoading;
      public AdNetworkSignals signals => AdNetworkSignals.empty;
      public IRxVal<bool> incentivizedAdAvailable { get; }
      public Future<Option<LorvarelOfferwall>> offerwall { get; }
      public bool suicided => _suicided.value;

      public Ads(LORVARELConfig cfg, IDictionary<AdNetwork, IAdNetworkProvider> providers, bool never) {
        this.providers = providers;
        this.never = never;
        interstitialsCfg = cfg.interstitials;
        banners = cfg.banner.map(c => new Rotation(c.adNetworks));
        interstitials = cfg.interstitials.map(c => new Rotation(c.adNetworks));
        incentivized = cfg.incentivized.map(c => new Rotation(c.adNetworks));
        offerwallOffWithAds = never || cfg.offerwalls.disableForNoAds;

        // One rewarded-ad set per distinct network in the emitter, dropping networks with no
        // provider or no rewarded ads.
        var incentivizedFns = cfg.incentivized
          .map(c => c.adNetworks.itemsWithCounts.Select(t => t._1).Distinct()
            .Select(n => fns(n, p => p.incentivizedFns)).Where(o => o.isDefined).Select(o => o.get).ToArray())
          .getOrElse(new IncentivizedFns[0]);
        var available = RxRef.a(false);
        // Rewarded ads count as available when ads are not off for good and any network reports
        // one available. The value is recomputed on each network's change.
        Action updateAvailable = () => available.value = !never && incentivizedFns.Any(f => f.available.value);
        foreach (var f in incentivizedFns) f.available.subscribe(_ => updateAvailable());
        incentivizedAdAvailable = available;

        // Already completed; it holds the offerwall of the network named by the offerwalls config,
        // if that network has one, gated when ads go off.
        offerwall = Future.successful(
          cfg.offerwalls.randomType.flatMap(n => fns(n, p => p.offerwall)).map(gateOfferwall)
        );

        // Runs at most once, and only when interstitials are configured: a first delay of 30 at
        // real time 5 allows the first ad at 35.
        foreach (var c in interstitialsCfg) {
          nextInterstitialAt = Time.realtimeSinceStartup + c.firstInterstitialDelay;
          if (c.refreshPeriod > 0) refreshInterstitials(c.refreshPeriod);
        }
      }

      Option<A> fns<A>(AdNetwork network, Fn<IAdNetworkProvider, Option<A>> get) => providers.get(network).flatMap(get);

      /// <summary>
      /// Reloads every provider's interstitials each period and then reschedules itself; the chain
      /// stops at the first tick after suicide.
      /// </summary>
      void refreshInterstitials(int period) => ASync.WithDelay(period, () => {
        if (suicided) return;
        foreach (var p in providers.Values) foreach (var f in p.interstitialFns) f.refresh();
        refreshInterstitials(period);
      });

      public Future<Option<AdNetwork>> showInterstitial() {
        // Nothing is tried while ads are off, while another attempt is running, before the
        // cooldown has passed, or when interstitials are not configured.
        if (suicided || interstitialLoading.value || Time.realtimeSinceStartup < nextInterstitialAt || interstitials.isEmpty)
          return Future.successful(F.none<AdNetwork>());
        _interstitialLoading.value = true;
        return tryInterstitial(interstitials.get, interstitials.get.round).map(shown => {
          // A failed attempt leaves the cooldown untouched, so the next call may try again at
          // once. A shown ad at time 100 with cooldown 60 blocks further ads until 160.
          _interstitialLoading.value = false;
          if (shown.isDefined)
            nextInterstitialAt = Time.realtimeSinceStartup + interstitialsCfg.get.cooldownBetweenInterstitials;
          return shown;
        });
      }

      /// <summary>The next networks in carousel order, one after another while they show none.</summary>
      Future<Option<AdNetwork>> tryInterstitial(Rotation rotation, int left) {
        // left caps the chain at one round, and a network without interstitials still uses up one
        // step.
        var network = left > 0 ? rotation.next() : F.none<AdNetwork>();
        if (network.isEmpty) return Future.successful(network);
        return fns(network.get, p => p.interstitialFns).fold(
          () => tryInterstitial(rotation, left - 1),
          f => f.show().flatMap(shown => shown ? Future.successful(network) : tryInterstitial(rotation, left - 1))
        );
      }

      public Option<Future<bool>> showIncentivized() =>
        never ? F.none<Future<bool>>() : incentivized
          .flatMap(r => r.first(n => fns(n, p => p.incentivizedFns).filter(f => f.available.value)))
          .map(f => f.show());

      public bool showBanner() {
        if (suicided) return false;
        // filter calls show on each candidate, so the first network whose banner shows wins and
        // later ones are not asked.
        var shown = banners.flatMap(r => r.first(n => fns(n, p => p.bannerFns).filter(f => f.show())));
        foreach (var f in shown) {
          // The previous banner is hidden only when a different banner took over; if nothing
          // showed, shownBanner is left as it was.
          foreach (var old in shownBanner) if (old != f) old.hide();
          shownBanner = shown;
        }
        return shown.isDefined;
      }

      public void hideBanner() {
        foreach (var f in shownBanner) f.hide();
        shownBanner = F.none<BannerFns>();
      }

      public bool networkInitialized(AdNetwork network) => providers.ContainsKey(network);

      public void suicide() {
        if (suicided) return;
        hideBanner();
        _suicided.value = true;
        // Only the SDK-handled offerwall needs disabling here, because gateOfferwall already gates
        // the game-handled one.
        if (offerwallOffWithAds) foreach (var ow in offerwall.value.flatten()) foreach (var s in ow.fns.rightValue) s.disable();
      }

      /// <summary>An offerwall that is off with the ads stays hidden and shows nothing once they are off.</summary>
      LorvarelOfferwall gateOfferwall(LorvarelOfferwall ow) => !offerwallOffWithAds ? ow : ow.withFns(ow.fns.map(
        g => {
          var ready = RxRef.a(false);
          // Ready only while ads are on and the network reports ready; it is recomputed when
          // either changes.
          Action update = () => ready.value = !suicided && g.isReady.value;
          g.isReady.subscribe(_ => update());
          _suicided.subscribe(_ => update());
          return new GameHandledOfferwallFns(g.network, ready, () => { if (!suicided) g.show(); });
        },
        s => new SdkHandledOfferwallFns(s.network, () => { if (!suicided) s.enable(); }, s.disable)
      ));
    }
  }
}
