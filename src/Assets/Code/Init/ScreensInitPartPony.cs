/*
 * Pony variant: a customize screen cloned from the game data's prefab becomes the base's only
 * additional screen. Instances come from the static factory a, which clones the prefab before
 * calling the private constructor. Start leads to the customize screen, its play button to world
 * select, and world select straight to level select. No car sprites are supplied.
 */
using System.Collections.Immutable;
using Assets.Code.Configuration;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.Unlock;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using Screen = Assets.Code.Screens.Screen;

namespace Assets.Code.Init {
  public class ScreensInitPartPony : ScreensInitPart {
    public readonly Screens.PonyCustomizeScreen ponyScreen;
    private readonly IRxVal<bool> unlockedAll;

    /// <summary>
    /// Without an access modifier this constructor is private, so a is the only way to build the
    /// class.
    /// </summary>
    ScreensInitPartPony(
      DataForGameTypePony gameData,
      Screens.PonyCustomizeScreen ponyScreen,
      IRxVal<bool> unlockedAll,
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
      PonyGameConfig gameConfig,
      DialogFactory dialogFactory
    ) : base(
      gameData, wModels, screens, rateUs, additionalButtonsPanel,
      selectedWorld, isLevelTestMode, adsPart, menuTerrain,
      buyWholeGameScreens, analytics, iab, batchOpt, lorvarelConfig,
      gameConfig.mapVal(cfg => (GameConfigBase) cfg), dialogFactory, ponyScreen.Yield<Screen>(), true
    ) {
      this.ponyScreen = ponyScreen;
      this.unlockedAll = unlockedAll;
    }

    public override void init() {
      base.init();
      // After base.init, the customize screen gets the unlock flag, the ads future and the
      // purchase service.
      ponyScreen.init(unlockedAll, adsPart.ads, iab);
      // Play on the customize screen moves on to world select.
      ponyScreen.play.onClick.subscribe(_ => sc.changeScreen(screens.worldSelect));
    }

    public static ScreensInitPartPony a(
      DataForGameTypePony gameData,
      IRxVal<bool> unlockedAll,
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
      PonyGameConfig gameConfig,
      DialogFactory dialogFactory
    ) {
      // The screen is cloned before construction because the base constructor already needs it as
      // an additional screen.
      var ponyScreen = gameData.ponyScreenPrefab.clone();
      return new ScreensInitPartPony(
        gameData, ponyScreen, unlockedAll, wModels, screens, rateUs,
        additionalButtonsPanel, selectedWorld, isLevelTestMode,
        adsPart, menuTerrain, buyWholeGameScreens, analytics,
        iab, batchOpt, lorvarelConfig, gameConfig, dialogFactory
      );
    }

    /// <summary>
    /// Start opens the customize screen.
    /// </summary>
    protected override Screen onStartClickChangeScreen => ponyScreen;
    /// <summary>
    /// Selecting a world goes straight to level select.
    /// </summary>
    public override Screen onWorldSelectClickChangeScreen => screens.levelSelect;
    /// <summary>
    /// No car sprites are given.
    /// </summary>
    protected override Option<CarSprites> selectedCarSprites => F.none<CarSprites>();

    /// <summary>
    /// Home on the level finished screen asks for car select, which this variant skips: it goes to
    /// world select, the screen before level select here.
    /// </summary>
    protected override bool handleScreenEventButton(Screens.Events.ScreenEventButton eButton) {
      // Every button other than CarSelect goes to the base handler.
      if (eButton.button != Screens.Events.ScreenEventButton.ButtonType.CarSelect) return base.handleScreenEventButton(eButton);
      // backTo returns to world select.
      sc.backTo(screens.worldSelect);
      return true;
    }
  }
}
