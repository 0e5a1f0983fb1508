using System;
using System.Collections;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Configuration;
using Assets.Code.GameType;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Factories;
using Assets.Code.Utils;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;
using Debug = UnityEngine.Debug;
using TheseBuilderExts = com.beltelor.LORVARELLib.Functional.TheseBuilderExts;

namespace Assets.Code.Init {
  public static class InitializationController {
    public static IEnumerator init(
      StageReporting<InitStageName> stageReporting, Main main, bool isLevelTestMode,
      Option<GeocodeResult> geocodeOpt,
      IDelayedInitSubsystem<LORVARELConfig> lorvarelConfig,
      GameConfigBase gameConfig, ITiming timing, ILog log
    ) {
      // True when the whole game is purchased or a promotional batch has unlocked everything. The
      // flavor controller gets this combined flag instead of the separate sources.
      var unlockedAll = RxRef.a(false);
      // In builds where ALL_CONTENT_UNLOCKED is set, the saved "purchased-all" pref is never read,
      // and purchasedAll stays true.
      var purchasedAll = 
        Defines.ALL_CONTENT_UNLOCKED
          ? RxRef.a(true)
          : PrefVal.player.boolean("purchased-all", false, save: true).toRxRef();
      var batchUnlockedAll = 
        PrefVal.player
        .boolean("batch-unlocked-all", false, save: true)
        .toRxRef();

      // The unlock flags only ever OR into unlockedAll, so it can become true but never goes back
      // to false while the app runs. If either source later becomes false, nothing changes.
      purchasedAll.subscribe(b => unlockedAll.value |= b);
      batchUnlockedAll.subscribe(b => unlockedAll.value |= b);

      var gameData = main.gameData;

      // LORVARELGame
      stageReporting.start(InitStageName.InitLORVARELGame);
      // Each stage yields one frame after start, so a stage change can be shown before the
      // blocking work in that stage runs.
      yield return null;
      
      // Each IAP yields one SKU for the current platform. The array is copied once here, so the
      // query does not run a second time later.
      var skus = 
        gameData.getIaps()
          .Select(iap => iap.iap.skuForPlatform(Application.platform));
        
      var tlpgame = initLORVARELGame(lorvarelConfig.future, timing, skus.ToImmutableArray());
      initChartboost();
      stageReporting.finish(InitStageName.InitLORVARELGame);

      // DCs models init
      stageReporting.start(InitStageName.ModelsInit);
      yield return null;
      
      var mc = new ModelsInitPart(gameData, tlpgame.iab, tlpgame.analytics, timing);
      
      var dialogFactory = new DialogFactory(main.canvasForeground, main.gameData.gamePrefabs.dialogPrefab);

      // These test entries are registered every time the debug console opens, under the "Game"
      // group.
      DConsole.instance.onShow += dc => {
        var registrar = dc.registrarFor("Game");

        registrar.register("Show RateUs", () => main.rateUs.show());
        registrar.register(
          "Short info dialog",
          () => dialogFactory.createShortInfo("Works fine!", "Close", ModalDialog.ButtonColor.ORANGE)
        );
        // Builds the chain backwards: each step's "Next" button opens the step defined above it,
        // so step5 must exist before step4 captures it. The order runs 1 → 2 → 3 → 4 (text input)
        // → 5, which shows the entered text.
        registrar.register("Chained dialog", () => {
          Act<string> step5 = (input) => ModalDialog.run(
            $"Step 5\n\n{input}",
            new ModalDialog.ButtonData("Close", ModalDialog.ButtonColor.GREEN).thiz().t(), dialogFactory.pool
          );
          Act step4 = () => ModalInputDialog.runInput(
            "Step 4", "Input things", F.these(
              new ModalInputDialog.ButtonData("Close", ModalDialog.ButtonColor.ORANGE),
              new ModalInputDialog.ButtonData("Next", ModalDialog.ButtonColor.GREEN, input => new ModalDialog.BA_Code(() => {
                log.debug($"Dialog input: {input}");
                step5(input);
              }))
            ), dialogFactory.pool
          );
          Act step3 = () => ModalDialog.run("Step 3", F.these(
            new ModalDialog.ButtonData("Close", ModalDialog.ButtonColor.ORANGE),
            new ModalDialog.ButtonData("Next", ModalDialog.ButtonColor.GREEN, new ModalDialog.BA_Code(step4))
          ), dialogFactory.pool);
          Act step2 = () => ModalDialog.run("Step 2", F.these(
            new ModalDialog.ButtonData("Close", ModalDialog.ButtonColor.ORANGE),
            new ModalDialog.ButtonData("Next", ModalDialog.ButtonColor.GREEN, new ModalDialog.BA_Code(step3))
          ), dialogFactory.pool);

          ModalDialog.run("Step 1", F.these(
            new ModalDialog.ButtonData("Close", ModalDialog.ButtonColor.ORANGE),
            new ModalDialog.ButtonData("Next", ModalDialog.ButtonColor.GREEN, new ModalDialog.BA_Code(step2))
          ), dialogFactory.pool);
        });
      };

      stageReporting.finish(InitStageName.ModelsInit);

      // Batch
      stageReporting.start(InitStageName.BatchInit);
      yield return null;
      var batchOpt = BatchGameSupport.instance
        .createBatchCfg(mc.wModels, batchUnlockedAll, tlpgame.analytics, dialogFactory)
        .map(BatchSupport.init);
      stageReporting.finish(InitStageName.BatchInit);

      // Ads
      stageReporting.start(InitStageName.LORVARELAdsInit);
      // Ads are built lazily from the config future; when Parts.tlpgame_ads is off, an unfulfilled
      // future is passed, so the init callback can never run.
      var ads = DelayedInitSubsystem.a(
        backing: Parts.tlpgame_ads ? lorvarelConfig.future : Future<LORVARELConfig>.unfulfilled,
        readCached: F.none<LORVARELConfig>,
        mapper: cfg => {
          var res = LORVARELAdsInitializer.initialize(
            cfg, tlpgame.analytics, tlpgame.iab,
            timing: timing,
            editorImpl: Application.isEditor ? new GameEditorLORVARELAds(dialogFactory) : null
          ).some();
          // Forces a collection right after ads initialize, inside the init callback, so it
          // happens whenever initialization actually runs.
          GC.Collect();
          return res;
        },
        name: "tlpads", log: log
      );
      // A value of 0 starts ads at startup. Any other value leaves ads.tryInit to a later level
      // load.
      if (gameConfig.init.initLORVARELAdsAtNthLevelLoad == 0) {
        if (log.isDebug) log.debug("Trying to init LORVARELAds at load");
        ads.tryInit();
      }
      stageReporting.finish(InitStageName.LORVARELAdsInit);

      // Any flavor not listed here, including new ones, falls through to the FKRs controller. The
      // casts of gameData and gameConfig must match the flavor, or they throw
      // InvalidCastException.
      switch (FKRsGeneratedBuildInfo.flavor) {
        case GameFlavor.ADVANCED:
          var gameConfigAdvanced = gameConfig.mapVal(c => (AdvancedGameConfig)c);
          yield return MainControllerAdvanced.init(
            stageReporting,
            (DataForGameTypeAdvanced) main.gameData,
            main.screens, tlpgame.iab, main.rateUs, main.additionalButtonsPanel,
            main.background, main.noAds,
            isLevelTestMode, main.offerwall, main.menuTerrain,
            main.backgroundAudio, main.unlockScreens, main.unlockScreensWithAds, main.buyWholeGameScreens,
            unlockedAll, mc, tlpgame.analytics, ads, batchOpt,
            lorvarelConfig, gameConfigAdvanced, dialogFactory
          );
          break;
        case GameFlavor.PONY:
          var gameConfigPony = gameConfig.mapVal(c => (PonyGameConfig)c);
          yield return MainControllerPony.init(
            stageReporting,
            (DataForGameTypePony) main.gameData,
            main.screens, tlpgame.iab, main.rateUs, main.additionalButtonsPanel,
            main.background, main.noAds,
            isLevelTestMode, main.offerwall, main.menuTerrain,
            main.backgroundAudio, main.unlockScreens, main.unlockScreensWithAds, main.buyWholeGameScreens,
            unlockedAll, mc, tlpgame.analytics, ads, batchOpt,
            lorvarelConfig, gameConfigPony, dialogFactory
          );
          break;
        default:
          var fkrGameConfig = gameConfig.mapVal(c => (FKRsGameConfig)c);
          yield return MainControllerFKRs.init(
            stageReporting,
            (DataForGameTypeFKR) main.gameData,
            main.screens, tlpgame.iab, main.rateUs, main.additionalButtonsPanel,
            main.background, main.noAds,
            isLevelTestMode, main.offerwall, main.menuTerrain,
            main.backgroundAudio, main.unlockScreens, main.unlockScreensWithAds, main.buyWholeGameScreens,
            unlockedAll, mc, tlpgame.analytics, ads, batchOpt,
            lorvarelConfig, fkrGameConfig, dialogFactory
          );
          break;
      }
    }
    static LORVARELGame initLORVARELGame(
      Future<LORVARELConfig> lorvarelConfig, ITiming timing, System.Collections.Immutable.ImmutableArray<string> skus
    ) {
      // When purchase options are missing, a marker value is passed so that billing is skipped
      // instead of failing.
      var iabData = PurchasesInitPart.iabOptions().getOrElse(TLPIAB.DoNotInitializeInitData.instance);
      var res = new LORVARELGame(
        false, lorvarelConfig, iabData, LORVARELGameAnalytics.analytics,
        timing, skus
      );
      // Exposes the analytics instance through a static so code that has no access to this object
      // can reach it. This must run before any such code fires.
      AnalyticsOnTrigger.analytics = res.analytics;
      return res;
    }

    static void initChartboost() {
    }
  }
}
