/*
 * Connects the ads subsystem to the UI. When the ads future completes, the offerwall button is set
 * up with the offerwall functions and every unlock screen receives the ads object. The no-ads
 * button starts hidden. Once the config future completes, it is shown only while no-ads is not
 * purchased, canShowNoAds is true and billing is supported. The FKRs subclass runs the same setup
 * and then, if day unlocks are enabled in its config, temporarily unlocks one world until local
 * midnight.
 */
using System;
using System.Collections.Immutable;
using Assets.Code.Configuration;
using Assets.Code.Models;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Unlock;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using static com.beltelor.LORVARELLib.Components.DebugConsole.DConsole;

namespace Assets.Code.Init {
  public class AdsInitPart {
    public Future<LORVARELAds> ads => subsystem.future;
    public readonly ImmutableArray<ScreensEnum> showBannerScreens;
    public readonly ImmutableArray<ScreensEnum> showOfferwallScreens;
    public readonly IRxRef<bool> canShowNoAds;
    public readonly bool alwaysRefreshBanner;
    public readonly OfferwallButton offerwall;

    readonly UIClickForwarder noAds;
    public readonly IDelayedInitSubsystem<LORVARELAds> subsystem;
    readonly Analytics analytics;
    readonly ImmutableArray<ItemUnlockScreenWithAds> unlockScreensWithAds;
    readonly ITLPIAB iab;
    readonly Future<LORVARELConfig> lorvarelConfigF;

    public AdsInitPart(
      OfferwallButton offerwall, UIClickForwarder noAds, IDelayedInitSubsystem<LORVARELAds> subsystem,
      Analytics analytics, ImmutableArray<ItemUnlockScreenWithAds> unlockScreensWithAds, ITLPIAB iab,
      Future<LORVARELConfig> lorvarelConfigF, GameConfigBase gameConfig
    ) {
      this.offerwall = offerwall;
      this.noAds = noAds;
      this.subsystem = subsystem;
      this.analytics = analytics;
      this.unlockScreensWithAds = unlockScreensWithAds;
      this.iab = iab;
      this.lorvarelConfigF = lorvarelConfigF;
      // Starts false, so the no-ads button stays hidden until something outside this class sets
      // this public ref to true.
      canShowNoAds = RxRef.a(false);
      alwaysRefreshBanner = gameConfig.general.alwaysRefreshBanner;
      showBannerScreens = gameConfig.general.showBannerScreens;
      showOfferwallScreens = gameConfig.general.showOfferwallScreens;
    }

    public virtual void init() {
      ads.onComplete(onAdsReady);
      // Hidden up front because the visibility subscription below only starts after the config
      // future completes.
      noAds.gameObject.SetActive(false);
      lorvarelConfigF.onComplete(lorvarelCfg => {
        // zip joins the purchase state, canShowNoAds and billing support into one triple for the
        // subscriber. Billing counts as supported only when the flattened option is defined.
        lorvarelCfg.iapData.noAdsPurchased(iab).zip(canShowNoAds, iab.billingSupported.toRxVal().map(a => a.flatten().isDefined))
        .subscribe(t => t.ua((noAdsPurchased,_canShowNoAds,billingSupported) => 
          noAds.gameObject.SetActive(!noAdsPurchased && _canShowNoAds && billingSupported))
        );
      });
    }

    void onAdsReady(LORVARELAds _ads) {
      // The offerwall future may complete with None, or with functions absent from the left side
      // of fns. The button is set up only when both are present.
      _ads.offerwall.onComplete(owOpt =>
        owOpt.each(ow => ow.fns.leftValue.each(fns => offerwall.init(fns, analytics))));
      unlockScreensWithAds.each(s => s.init(_ads));
    }
    
    void initOfferwall(Option<LorvarelOfferwall> owOpt) {
      owOpt.each(ow => ow.fns.leftValue.each(fns => offerwall.init(fns, analytics)));
    }
  }
  
  public class AdsInitPartFKRs : AdsInitPart {
    readonly ImmutableArray<WorldModel> wModels;
    readonly FKRsGameConfig gameConfig;

    public AdsInitPartFKRs(
      OfferwallButton offerwall, UIClickForwarder noAds,
      ImmutableArray<WorldModel> wModels, IDelayedInitSubsystem<LORVARELAds> subsystem,
      Analytics analytics, ImmutableArray<ItemUnlockScreenWithAds> unlockScreensWithAds,
      ITLPIAB iab, Future<LORVARELConfig> lorvarelConfigF, FKRsGameConfig gameConfig
    ) : base(offerwall, noAds, subsystem, analytics, unlockScreensWithAds, iab, lorvarelConfigF, gameConfig.mapVal(c => (GameConfigBase) c)) {
      this.wModels = wModels;
      this.gameConfig = gameConfig;
    }

    public override void init() {
      base.init();
      // Runs after the base setup, and only when the kids config flag for day unlocks is set.
      if (gameConfig.generalKids.dayUnlocks) doDayUnlocks(wModels);
    }

    /// <summary>
    /// Picks the world by day of year modulo the world count, so wModels must not be empty. For
    /// example, day 45 with 4 worlds gives index 1.
    /// </summary>
    static void doDayUnlocks(ImmutableArray<WorldModel> wModels) {
      // Local time, so the rotation and the midnight cutoff follow the device clock.
      var now = DateTime.Now;
      var day = now.DayOfYear;
      var worldIdx = day % wModels.Length;
      var world = wModels[worldIdx];
      // Seconds left until local midnight. At 22:30:15 this is 45 + 29*60 + 1*3600 = 5385.
      var fullSec = 60 - now.Second;
      fullSec += (59 - now.Minute) * 60;
      fullSec += (23 - now.Hour) * 60 * 60;
      // unlockTimed counts from Time.time and keeps whichever deadline is later.
      world.unlockTimed(fullSec);
    }
  }
}
