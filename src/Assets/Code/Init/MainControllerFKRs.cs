using System.Collections;
using System.Collections.Generic;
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
using Screen = Assets.Code.Screens.Screen;

namespace Assets.Code.Init {
  public class MainControllerFKRs : MainController<AdsInitPartFKRs, ScreensInitPartFKR, PurchasesInitPartFKRs> {
    /// <summary>
    /// Edition with coins and a lottery: the currency manager and its screens are built before the
    /// shared sequence starts.
    /// </summary>
    public static IEnumerator init(
      StageReporting<InitStageName> stageReporting,
      DataForGameTypeFKR gameData,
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
      FKRsGameConfig gameConfig,
      DialogFactory dialogFactory
    ) {
      // The currency manager is cloned under the additional buttons panel, so it appears beside
      // the other menu buttons.
      var currencyManager = gameData.currencyModule.currencyManager.clone(parent:additionalButtonsPanel);
      currencyManager.init(gameConfig);

      var buyCoinsScreen = gameData.currencyModule.buyCoinsScreen.clone();
      buyCoinsScreen.init(currencyManager);

      // The buy-box screen and the buy-coins screen share this one currency manager, so both work
      // on the same coin state.
      var buyBoxScreen = gameData.currencyModule.buyBoxScreen.clone();
      buyBoxScreen.init(currencyManager, dialogFactory);

      // These extra screens are handed to the screens part; the buy-coins and buy-box instances
      // also go to the purchases part, so both parts refer to the same objects.
      var additionalScreens = new List<Screen> {
        gameData.currencyModule.lotteryScreen.clone(),
        buyCoinsScreen,
        buyBoxScreen
      };

      // Unlike the other editions, this ads part also receives the world models and the edition's
      // own config without mapping it to the base type.
      return init(
        stageReporting, gameData, screens, background, menuTerrain,
        backgroundAudio, modelsInitPart, gaAnalytics,
        analytics =>
          new AdsInitPartFKRs(
            offerwall, noAds, modelsInitPart.wModels, ads, analytics, unlockScreensWithAds, iab,
            lorvarelConfig.future, gameConfig
          ),
        (analytics, selectedWorld, adsPart) =>
          new ScreensInitPartFKR(
            gameData, modelsInitPart.wModels, screens, rateUs, additionalButtonsPanel, selectedWorld,
            isLevelTestMode, adsPart, menuTerrain, buyWholeGameScreens, analytics, iab, batchOpt,
            lorvarelConfig, gameConfig, dialogFactory, currencyManager, additionalScreens
          ),
        (screensPart, analytics) =>
          new PurchasesInitPartFKRs(
            modelsInitPart.cModels, modelsInitPart.wModels, ads.future, screens, gameData.iaps, iab,
            screensPart, noAds, unlockedAll, unlockScreens, buyWholeGameScreens, analytics,
            gameConfig, dialogFactory,
            currencyManager, gameData.currencyModule.buyCoins, buyBoxScreen, buyCoinsScreen
          )
      );
    }
  }
}
