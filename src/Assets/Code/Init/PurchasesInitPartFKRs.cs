/*
 * Wires the coin economy into the purchase setup: showing the coin shop entry point, pricing and
 * selling coin packs, and letting players unlock worlds with coins or a watched ad. The
 * constructor only stores dependencies; init() must run base.init first and then subscribes the
 * world-unlock and car-unlock buttons. When billing is supported, onBillingSupported fills each
 * coin-pack button from iapCoins and store details and buys through purchaseItem. The
 * buyCoinsScreen is shared, so each way into it overwrites its success callback, which decides
 * where the player returns after buying.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using Assets.Code.Configuration;
using Assets.Code.Currency;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Coins;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.Unlock;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame;
using UnityEngine;

namespace Assets.Code.Init {
  public class PurchasesInitPartFKRs : PurchasesInitPart {
    readonly ScreensBinding screens;
    readonly ScreensInitPartFKR screenInitPartFkr;
    readonly FKRsGameConfig gameConfig;
    readonly GlobalCurrency currencyManager;
    readonly List<IAPWithAmountAndExtraAmount> iapCoins;
    readonly BuyCoinsScreen buyCoinsScreen;
    readonly BuyBoxScreen buyBoxScreen;
    public PurchasesInitPartFKRs(
      ImmutableArray<CarsSkinModel> cModels, ImmutableArray<WorldModel> wModels,
      Future<LORVARELAds> adsF, ScreensBinding screens, GameIAPs iaps, ITLPIAB iab,
      ScreensInitPartFKR screenInitPartFkr, UIClickForwarder noAds,
      IRxRef<bool> unlockedAll,
      ImmutableArray<ItemUnlockScreen> unlockScreens,
      ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens, Analytics analytics,
      FKRsGameConfig gameConfig, DialogFactory dialogFactory, GlobalCurrency currencyManager,
      List<IAPWithAmountAndExtraAmount> iapCoins, BuyBoxScreen buyBoxScreen, BuyCoinsScreen buyCoinsScreen
    ) : base(
      cModels, wModels, adsF, screens, iaps, iab, screenInitPartFkr, noAds, unlockedAll,
      unlockScreens, buyWholeGameScreens, analytics, dialogFactory
    ) {
      this.screens = screens;
      this.screenInitPartFkr = screenInitPartFkr;
      this.gameConfig = gameConfig;
      this.currencyManager = currencyManager;
      this.iapCoins = iapCoins;
      this.buyCoinsScreen = buyCoinsScreen;
      this.buyBoxScreen = buyBoxScreen;
    }

    /// <summary>
    /// Calls base.init first so selectedWorld, sc and lorvarelIab are set up before the handlers
    /// below use them.
    /// </summary>
    public override void init() {
      base.init();

      // The plus icon tracks billing support live: it is active only while the nested option
      // flattens to a defined value.
      lorvarelIab.billingSupported.toRxVal().map(opt => 
        opt.flatten().isDefined).subscribe(b => currencyManager.plusIcon.SetActive(b));

      // With testing shortcuts on, the timed unlock uses a fixed 600 instead of the configured
      // world unlock duration.
      float unlockTime = TestingShortcuts.enabled ? 600f : gameConfig.generalKids.worldUnlockDuration;
      screens.worldUnlock.watchedIncentivized.subscribe(_ => {
        screenInitPartFkr.worldGAEvent("Watch Ad completed");
        // A watched ad gives only a timed unlock, then the stack is rewound to world select so car
        // select opens above it.
        selectedWorld.value.unlockTimed(unlockTime);
        sc.backTo(screens.worldSelect);
        sc.changeScreen(screens.carSelect);
      });

      var worldUnlockScreen = screens.worldUnlock;
      worldUnlockScreen.buyWithCoins.gameObject.SetActive(true);
      var price = gameConfig.coinCurrencySettings.worldCoinPrice;
      worldUnlockScreen.coinPrice.text = price.ToString();
      worldUnlockScreen.buyWithCoins.onClick.subscribe(_ => {
        // Three outcomes: with enough coins the confirmation dialog opens; without coins but with
        // billing the shop is offered; otherwise only an info dialog shows.
        if (currencyManager.totalCurrency.value >= price) {
          buyWorld(price);
        } else if (lorvarelIab.billingSupported.value.flatten().isSome) {
          screenInitPartFkr.coinGAEvent("Not enough coins while buying world", selectedWorld.value.binding.prefix);
          var notEnoughCoinsF = BuyBoxScreen.notEnoughCoinsDialog(dialogFactory);
          notEnoughCoinsF.onComplete(result => {
            if (!result) return;

            sc.changeScreen(buyCoinsScreen);
            // Each way into the coin shop sets what follows a purchase; from here, the world.
            buyCoinsScreen.success = () => {
              sc.back();
              // The balance is checked again because a successful purchase may still leave fewer
              // coins than the world costs, e.g. 120 coins against a 300 price.
              if (currencyManager.totalCurrency.value >= price) {
                buyWorld(price);
              }
            };
          });
        } else {
          BuyBoxScreen.notEnoughCoinsInfo(dialogFactory);
        }
      });

      var carUnlockScreen = screens.carUnlock;
      carUnlockScreen.buyWithCoins.gameObject.SetActive(true);
      carUnlockScreen.buyWithCoins.onClick.subscribe(_ => {
        // Returns if the init part's box screen is already active, so repeated clicks don't push
        // it again.
        if (sc.active.value == screenInitPartFkr.buyBoxScreen) return;
        screenInitPartFkr.worldGAEvent("Lottery button clicked");
        sc.changeScreen(buyBoxScreen);
        buyBoxScreen.showAnimated(carUnlockScreen.ChestImage.transform);
      });
    }
    
    /// <summary>
    /// Coins are spent only on "Yes"; "No" just logs the cancel. E.g. a balance of 500 and a price
    /// of 300 leaves 200, and the world is unlocked for good.
    /// </summary>
    void buyWorld(uint price) {
      var yesButton = new ModalDialog.ButtonData(
        new ModalDialog.ButtonCommonData("Yes", ModalDialog.ButtonColor.GREEN),
        new ModalDialog.BA_Code(() => {
          currencyManager.totalCurrency.value -= price;
          selectedWorld.value.unlockPermanently();

          screenInitPartFkr.coinGAEvent("world unlock confirmation", selectedWorld.value.binding.prefix);
          // As with the ad path, rewinding to world select before opening car select lets back
          // from car select return there.
          sc.backTo(screens.worldSelect);
          sc.changeScreen(screens.carSelect);
      }));
      var noButton = new ModalDialog.ButtonData(
          new ModalDialog.ButtonCommonData("No", ModalDialog.ButtonColor.ORANGE),
          new ModalDialog.BA_Code(
              () => screenInitPartFkr.coinGAEvent("world unlock confirmation canceled", selectedWorld.value.binding.prefix)));
      // Both values are set, so the dialog shows two buttons.
      var twinButtonData = new These<ModalDialog.ButtonData, ModalDialog.ButtonData>(yesButton, noButton);
      ModalDialog.run($"Are you sure you want to spend {price} coins to buy this world?", twinButtonData, dialogFactory.pool);
    }

    protected override void onBillingSupported(ITLPSupportedIAB iab, ImmutableArray<CarsSkinModel> cModels,
      ImmutableArray<WorldModel> wModels, ImmutableArray<ItemUnlockScreen> unlockScreens,
      ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens, UIClickForwarder noAds, Analytics analytics) {
      base.onBillingSupported(iab, cModels, wModels, unlockScreens, buyWholeGameScreens, noAds, analytics);
      currencyManager.buyCoins.onClick.subscribe(_ => {
        if (sc.active.value == buyCoinsScreen) return;
        // Opening the shop from the currency bar resets success to a plain back, replacing any
        // world-purchase continuation set earlier.
        buyCoinsScreen.success = () => sc.back();
        sc.changeScreen(buyCoinsScreen);
      });

      // Loops over the screen's buttons and indexes iapCoins by the same i, so iapCoins must have
      // at least as many entries as there are buttons.
      for (var i = 0; i < buyCoinsScreen.buttons.Count; i++) {
        var currentIap = iapCoins[i];
        var currentButton = buyCoinsScreen.buttons[i];
        
        var purchaseInfo = iab.getPurchase(iapCoins[i].skuForPlatform(Application.platform)); 
        // A fallback price from euro cents, e.g. 199 becomes 1.99, formatted with the current
        // culture's currency format until store details arrive.
        currentButton.price.text = (currentIap.priceEuroCents/ 100d).ToString("C");
        purchaseInfo.details.subscribe(skuOpt => {
          // Store details replace the fallback; if they resolve to none, the price text becomes
          // empty.
          currentButton.price.text = skuOpt.fold("", sku => sku.price);
        });

        currentButton.amount.text = currentIap.amount.ToString();
        // With no extra amount the label is just "+"; with 50 it reads "+ 50 free!".
        currentButton.freeAmount.text = "+" + (currentIap.extraAmount > 0 ? $" {currentIap.extraAmount} free!" : "");

        currentButton.button.onClick.subscribe(_ => {
          var purchaseF = purchaseItem(sc, useParentalGate, asb.coinGAEvent, iab, 
            currentIap.toPurchaseOrder, screens, dialogFactory);

          purchaseF.onComplete(success => {
            if (success) {
              // The total granted is amount plus extra, e.g. 100 + 20 gives 120; nothing happens
              // if no handler is set.
              buyCoinsScreen.coinsAcquired?.Invoke(currentIap.amount + currentIap.extraAmount);
            } else {
              buyCoinsScreen.failure?.Invoke();
            }
          });
        });
      }
    }
  }
}
