/*
 * Adds a fuel economy to the shared screen setup. An AdvancedGameModel is built from the config's
 * advanced settings and the game data. It is handed to every IAdvancedScreenElement under the
 * screens, and later to each newly made level select screen. Loading a level spends fuel, and is
 * refused at zero fuel with a return to level select and its refill panel. Winning can grant fuel.
 * Refill buttons restore fuel for free, by purchase or by watching an ad. Panel calls go through
 * levelSelect, which is refreshed whenever the selected world changes.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Configuration;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.Unlock;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using Screen = Assets.Code.Screens.Screen;

namespace Assets.Code.Init {
  public class ScreensInitPartAdvanced : ScreensInitPart {
    public readonly DataForGameTypeAdvanced gameData;
    public readonly AdvancedGameModel model;
    /// <summary>The selected world's level select screen (each world has its own).</summary>
    public Screens.Forwarded.LevelSelectScreenAdvanced levelSelect { get; private set; }
    public readonly bool isLevelTestMode;

    public ScreensInitPartAdvanced(
      DataForGameTypeAdvanced gameData,
      ImmutableArray<WorldModel> wModels,
      ScreensBinding screens,
      RateUs rateUs,
      RectTransform additionalButtonsPanel,
      IRxRef<WorldModel> selectedWorld,
      bool isLevelTestMode,
      AdsInitPart adsPart,
      Ferr2DT_PathTerrain menuTerrain,
      ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens,
      Analytics analytics,
      ITLPIAB iab,
      Option<BatchOps> batchOpt,
      IDelayedInitSubsystem<LORVARELConfig> lorvarelConfig,
      AdvancedGameConfig gameConfig,
      DialogFactory dialogFactory
    ) : base(
      gameData, wModels, screens, rateUs, additionalButtonsPanel,
      selectedWorld, isLevelTestMode, adsPart, menuTerrain,
      buyWholeGameScreens, analytics, iab, batchOpt, lorvarelConfig,
      gameConfig.mapVal(c => (GameConfigBase) c), dialogFactory, null, false
    ) {
      this.gameData = gameData;
      this.isLevelTestMode = isLevelTestMode;

      // The direct cast throws InvalidCastException if the current level select screen is not the
      // advanced kind.
      levelSelect = (Screens.Forwarded.LevelSelectScreenAdvanced) screens.levelSelect.currentScreen;
      model = new AdvancedGameModel(gameConfig.mapVal(c => c.advancedSettings), gameData);
    }

    public override void init() {
      base.init();
      // Passing true makes Unity include inactive children. ToList fixes the set, so each element
      // is initialised once here and the same list seeds the set below.
      var advancedScreenElements = screens.allScreens.SelectMany(screen => screen.GetComponentsInChildren<IAdvancedScreenElement>(true)).ToList();
      foreach (var advancedScreenElement in advancedScreenElements) advancedScreenElement.initAdvanced(model);
      // A world's level select screen is made when the world is first selected; it gets the model then.
      var initialized = new HashSet<IAdvancedScreenElement>(advancedScreenElements);
      selectedWorld.subscribe(_ => {
        levelSelect = (Screens.Forwarded.LevelSelectScreenAdvanced) screens.levelSelect.currentScreen;
        if (initialized.Add(levelSelect)) levelSelect.initAdvanced(model);
      });
    }

    protected override void onLevelCompleted(LevelCompletedData data) {
      // Fuel is granted only when the level was won and rewardFuelOnWin is set. The base handling
      // runs either way.
      if (data.won && model.rewardFuelOnWin) model.gotFuel();
      base.onLevelCompleted(data);
    }
    
    protected override bool hideBackButton(Screen s) =>
      base.hideBackButton(s) || s is PlayScreen;

    protected override bool handleScreenEventButton(ScreenEventButton eButton) {
      switch (eButton.button) {
        case ScreenEventButton.ButtonType.RefillFree:
          model.fullRefill();
          return true;
        case ScreenEventButton.ButtonType.RefillBuy:
          // billingSupported.value is a nested option, flattened here. If billing is unknown or
          // unsupported, the connection dialog is shown instead of a purchase.
          iab.billingSupported.value.flatMap(a => a).voidFold(
            () => dialogFactory.createShortInfo("Connection problem.\nTry again later."),
            _iab => PurchasesInitPart.purchaseItem(
                sc, false, worldGAEvent, _iab, gameData.refillFuel.toPurchaseOrder, screens, dialogFactory
              )
              .onComplete(success => {
                // Fuel is refilled only when the purchase reports success.
                if (success) model.fullRefill();
              })
          );
          return true;
        case ScreenEventButton.ButtonType.RefillWatchAd:
          // The dialog shows both when ads are not loaded and when showIncentivized yields none.
          adsPart.ads.value.flatMap(ads => ads.showIncentivized()).voidFold(
            () => dialogFactory.createShortInfo("No videos available.\nTry again later."),
            f => f.onComplete(success => {
              // A watched ad calls gotFuel rather than fullRefill, and closes the refill panel.
              if (success) {
                model.gotFuel();
                levelSelect.hideRefillPanel();
              }
            })
          );
          return true;
        default:
          return base.handleScreenEventButton(eButton);
      }
    }

    protected override void nextLevel() {
      // Goes back one screen and opens the next level's info panel on level select, rather than
      // loading the level directly.
      sc.back();
      levelSelect.showLevelInfoPanel(selectedLevelNumber.next);
    }

    protected override bool loadSelectedLevel() {
      // At zero fuel the level is not loaded and the refill panel opens. Otherwise fuel is spent
      // only if the base load succeeds. Example: at fuel 1 a load succeeds and leaves 0; the next
      // attempt returns false and shows the refill panel.
      if (model.currentFuel.value == 0) {
        sc.backTo(screens.levelSelect);
        levelSelect.showRefillPanel();
        return false;
      }
      else {
        var loaded = base.loadSelectedLevel();
        if (loaded) model.useFuel();
        return loaded;
      }
    }
  }
}
