/*
 * Sets up the coin-and-lottery variant. It finds the lottery, buy-coins and buy-box screens among
 * the additional screens. It clones a lottery button into the additional buttons panel and relays
 * incentivized-ad availability and requests between the ads part and the level-finished screen.
 * The lottery button opens the buy-box screen, and buy-box buttons lead to the lottery screen,
 * which then plays. A coin shortage offers buying coins when billing is supported, or just an info
 * message otherwise. Each screen change decides which of the currency display, lottery button and
 * back button are visible.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using Assets.Code.Configuration;
using Assets.Code.Currency;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Coins;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.Lottery;
using Assets.Code.Screens.Unlock;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using Screen = Assets.Code.Screens.Screen;

namespace Assets.Code.Init {
  public class ScreensInitPartFKR : ScreensInitPart {
    private readonly GlobalCurrency globalCurrency;
    private readonly DataForGameTypeFKR gameData;
    private readonly BuyBoxButton lotteryButton;
    private readonly LotteryScreen lotteryScreen;
    public readonly BuyCoinsScreen buyCoinsScreen;
    public readonly BuyBoxScreen buyBoxScreen;
    private readonly ImmutableArray<Screens.enums.ScreensEnum> screensToShowBuyBoxButton;

    public ScreensInitPartFKR(
      DataForGameTypeFKR gameData,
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
      FKRsGameConfig gameConfig,
      DialogFactory dialogFactory,
      GlobalCurrency globalCurrency,
      IEnumerable<Screen> additionalScreens
    ) : base(
      gameData, wModels, screens, rateUs, additionalButtonsPanel,
      selectedWorld, isLevelTestMode, adsPart, menuTerrain,
      buyWholeGameScreens, analytics, iab, batchOpt, lorvarelConfig,
      gameConfig.mapVal(cfg => (GameConfigBase) cfg), dialogFactory,
      additionalScreens, true
    ) {
      this.gameData = gameData;
      this.globalCurrency = globalCurrency;
      // Clones the currency module's lottery button template with additionalButtonsPanel as an
      // argument. It is then initialised with the box price.
      lotteryButton = gameData.currencyModule.lotteryButton.clone(null, null, additionalButtonsPanel);
      lotteryButton.init(globalCurrency, globalCurrency.boxPrice);
      screensToShowBuyBoxButton = gameConfig.coinCurrencySettings.screensToShowBuyBox;
      // Each lookup takes the first additional screen of that type, or null when there is none.
      lotteryScreen = additionalScreens.FirstOrDefault(screen => screen is LotteryScreen) as LotteryScreen;
      buyCoinsScreen = additionalScreens.FirstOrDefault(screen => screen is BuyCoinsScreen) as BuyCoinsScreen;
      buyBoxScreen = additionalScreens.FirstOrDefault(screen => screen is BuyBoxScreen) as BuyBoxScreen;
    }

    public override void init() {
      base.init();
      lotteryScreen.init(globalCurrency);
      lotteryButton.gameObject.uiClick().subscribe(_ => {
        // Clicks are ignored while the currency module's lottery screen is already active.
        if (sc.active.value == gameData.currencyModule.lotteryScreen) return;
        worldGAEvent("Lottery button clicked");
        settingsButton.gameObject.SetActive(false);
        lotteryButton.gameObject.SetActive(false);
        sc.changeScreen(buyBoxScreen);
        buyBoxScreen.showAnimated(lotteryButton.transform);
      });
      // ads is a future. Only once it completes is availability mirrored, and from then on every
      // change updates the level-finished screen.
      adsPart.ads.onComplete(adsValue =>
      {
        adsValue.incentivizedAdAvailable.subscribe(value =>
        {
          screens.levelFinished.availableIncentive.value = value;
        });
      });
      // The level-finished screen asks for an ad by sending a promise. With ads loaded, it is
      // completed with the showIncentivized result and the return skips the fallback. Otherwise it
      // is completed with none.
      screens.levelFinished.showIncentivized.subscribe(promise =>
      {
        foreach (var ads in adsPart.ads.value)
        {
          promise.complete(ads.showIncentivized());
          return;
        }
        promise.complete(F.none<Future<bool>>());
      });
    }

    protected override bool handleScreenEventButton(ScreenEventButton eButton) {
      // The base handles buttons first. Only ones it declines reach this switch, and unmatched
      // buttons return false.
      if (base.handleScreenEventButton(eButton)) return true;
      switch (eButton.button) {
        // BackBuyBox pops one screen before switching to the lottery, while BuyBox switches
        // directly.
        case ScreenEventButton.ButtonType.BackBuyBox:
          sc.back();
          sc.changeScreen(lotteryScreen);
          lotteryScreen.play();
          return true;
        case ScreenEventButton.ButtonType.BuyBox:
          sc.changeScreen(lotteryScreen);
          lotteryScreen.play();
          return true;
        case ScreenEventButton.ButtonType.DoubleBack:
          sc.back();
          sc.back();
          return true;
        case ScreenEventButton.ButtonType.NotEnoughCoins:
          // Flattens the nested billing option; isSome means billing is known to be supported.
          if(iab.billingSupported.value.flatten().isSome) {
            BuyBoxScreen.notEnoughCoinsDialog(dialogFactory).onComplete(result =>
              {
                if(result) {
                  // The success callback is replaced each time, so it always goes back one screen
                  // from the buy-coins screen.
                  buyCoinsScreen.success = () => sc.back();
                  sc.changeScreen(buyCoinsScreen);
                }
              });
          }else {
            BuyBoxScreen.notEnoughCoinsInfo(dialogFactory);
          }

          return true;
      }
      return false;
    }
    
    protected override bool hideBackButton(Screen s) {
      return base.hideBackButton(s) || s is LotteryScreen;
    }

    protected override void screenChanged(Screen s) {
      base.screenChanged(s);
      // The currency display is visible only on these screen kinds.
      globalCurrency.gameObject.SetActive(s is LotteryScreen || s is IHasBuyWithCoinsButton || s is BuyCoinsScreen || s is BuyBoxScreen || s is StartScreen || s is CarUnlockScreen);
      // Example: if all three skins of the selected world are unlocked, this is false and the
      // lottery button stays hidden even on listed screens.
      var hasLockedCars = selectedWorld.value.carsSkinModels.Where(c => !c.isUnlocked.value).ToList().Count > 0;
      var shouldShowLotteryButton = isScreenNameInList(s, screensToShowBuyBoxButton) && hasLockedCars;
      lotteryButton.gameObject.SetActive(shouldShowLotteryButton);
      // Set after base.screenChanged using the overridden hideBackButton, so lottery screens also
      // hide it.
      backButton.gameObject.SetActive(!hideBackButton(s));
    }
    protected override void onLevelCompleted(LevelCompletedData data) {
      // The base method is not called. The world records the result, and the level-finished screen
      // is refreshed with no advanced result and with the global currency.
      selectedWorld.value.levelCompleted(selectedLevelNumber, data);
      screens.levelFinished.refresh(selectedLevelNumber, data, F.none<AdvancedLevelResult>(),
        F.some(globalCurrency));
    }
  }
}
