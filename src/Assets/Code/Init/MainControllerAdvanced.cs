using System.Collections;
using System.Collections.Immutable;
using Assets.Code.Configuration;
using Assets.Code.GameType;
using Assets.Code.Screens;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.Unlock;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.GoogleAnalytics;
using UnityEngine;

namespace Assets.Code.Init {
  public class MainControllerAdvanced : MainController<AdsInitPart, ScreensInitPartAdvanced, PurchasesInitPart> {
    /// <summary>
    /// Advanced edition: uses the base ads and purchases parts with advanced screens.
    /// </summary>
    public static IEnumerator init(
      StageReporting<InitStageName> stageReporting,
      DataForGameTypeAdvanced gameData,
      ScreensBinding screens,
      ITLPIAB iab, RateUs rateUs,
      RectTransform additionalButtonsPanel,
      SpriteRenderer background, UIClickForwarder noAds,
      bool isLevelTestMode, OfferwallButton offerwall,
      Ferr2DT_PathTerrain menuTerrain, AudioSource backgroundAudio,
      ImmutableArray<ItemUnlockScreen> unlockScreens,
      ImmutableArray<ItemUnlockScreenWithAds> unlockScreensWithAds,
      ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens,
      IRxRef<bool> unlockedAll, ModelsInitPart modelsInitPart,
      IGAClient gaAnalytics,
      IDelayedInitSubsystem<LORVARELAds> ads,
      Option<BatchOps> batchOpt,
      IDelayedInitSubsystem<LORVARELConfig> lorvarelConfig,
      AdvancedGameConfig gameConfig,
      DialogFactory dialogFactory
    ) {
      // The ads part takes the base config type, so the advanced config is mapped up to
      // GameConfigBase; the screens part still gets the full advanced config.
      var gameConfigBase = gameConfig.mapVal(c => (GameConfigBase)c);
      // The three lambdas run lazily inside the shared coroutine, each in its own stage, not when
      // this method returns.
      return init(
        stageReporting, gameData, screens, background, menuTerrain,
        backgroundAudio, modelsInitPart, gaAnalytics,
        analytics =>
          new AdsInitPart(
            offerwall, noAds, ads, analytics, unlockScreensWithAds, iab, lorvarelConfig.future,
            gameConfigBase
          ),
        (analytics, selectedWorld, adsPart) =>
          new ScreensInitPartAdvanced(
            gameData, modelsInitPart.wModels, screens, rateUs, additionalButtonsPanel, selectedWorld,
            isLevelTestMode, adsPart, menuTerrain, buyWholeGameScreens, analytics, iab, batchOpt,
            lorvarelConfig, gameConfig, dialogFactory
          ),
        (screensPart, analytics) =>
          new PurchasesInitPart(
            modelsInitPart.cModels, modelsInitPart.wModels, ads.future, screens, gameData.iaps, iab,
            screensPart, noAds, unlockedAll, unlockScreens, buyWholeGameScreens, analytics,
            dialogFactory
          )
      );
    }
  }
}
