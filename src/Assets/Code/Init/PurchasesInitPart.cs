/*
 * Wires in-app purchases into the game's screens. It watches every car, world, no-ads and
 * unlock-all purchase flag. When any flag turns true it calls suicide on the ads once they load,
 * and when unlockedAll is set it unlocks all content. init must run first: it hooks the flags and
 * waits on the billing future, and only when billing is reported supported does onBillingSupported
 * attach buy buttons, prices and whole-game offers. Every buy path goes through purchaseItem,
 * whose boolean future tells callers whether to move between screens.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.Unlock;
using UnityEngine;
using static com.beltelor.LORVARELGame.TLPIAB;

namespace Assets.Code.Init {
  public class PurchasesInitPart {
    readonly ImmutableArray<CarsSkinModel> cModels;
    readonly ImmutableArray<WorldModel> wModels;
    readonly Future<LORVARELAds> adsF;

    /// <summary>
    /// Shared with ScreensInitPart; the properties below read through it on every access, so they
    /// always see its current screen controller, gate setting and selected world.
    /// </summary>
    protected readonly ScreensInitPart asb;
    protected ScreenController sc { get => asb.sc; }
    protected bool useParentalGate { get => asb.useParentalGate; }
    protected IRxRef<WorldModel> selectedWorld { get => asb.selectedWorld; }

    readonly UIClickForwarder noAds;
    readonly ScreensBinding screens;
    readonly GameIAPs iaps;
    /// <summary>
    /// Unlock-all flag; it is set true by a full-game purchase here and drives both the buy-all
    /// button visibility and refreshPurchase.
    /// </summary>
    readonly IRxRef<bool> unlockedAll;
    readonly ImmutableArray<ItemUnlockScreen> unlockScreens;
    readonly ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens;
    readonly Analytics analytics;

    protected readonly ITLPIAB lorvarelIab;
    protected readonly DialogFactory dialogFactory;

    public PurchasesInitPart(
      ImmutableArray<CarsSkinModel> cModels, ImmutableArray<WorldModel> wModels, Future<LORVARELAds> adsF,
      ScreensBinding screens, GameIAPs iaps, ITLPIAB lorvarelIab, ScreensInitPart screenInitPart,
      UIClickForwarder noAds, IRxRef<bool> unlockedAll, ImmutableArray<ItemUnlockScreen> unlockScreens,
      ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens, Analytics analytics,
      DialogFactory dialogFactory
    ) {
      this.cModels = cModels;
      this.wModels = wModels;
      this.adsF = adsF;
      asb = screenInitPart;
      this.noAds = noAds;
      this.screens = screens;
      this.iaps = iaps;
      this.lorvarelIab = lorvarelIab;
      this.unlockedAll = unlockedAll;
      this.unlockScreens = unlockScreens;
      this.buyWholeGameScreens = buyWholeGameScreens;
      this.analytics = analytics;
      this.dialogFactory = dialogFactory;
    }

    public virtual void init() {
      // Builds one sequence of boolean observables: per-item flags plus the no-ads purchase and
      // the unlock-all flag, each single value wrapped by Yield so all can be handled by the same
      // loop.
      var isAnyPurchased =
        cModels.Select(c => c.purchaseInfo.purchased)
        .Concat(wModels.Select(w => w.purchaseInfo.purchased))
        .Concat(lorvarelIab.getPurchase(iaps.noAds.skuForPlatform(Application.platform)).purchased.Yield())
        .Concat(unlockedAll.toVal().Yield());
      foreach (var isPurchasedVal in isAnyPurchased) {
        isPurchasedVal.subscribe(
          purchased => {
            // Each true emission registers another suicide call on the ads future, so several
            // purchases can request it more than once.
            if (purchased) {
              var f = adsF;
              f.onComplete(ads => ads.suicide());
            }
            // Runs on every emission, false included, but refreshPurchase returns early unless
            // unlockedAll is set.
            refreshPurchase(unlockedAll, screens.worldSelect, wModels, cModels);
          }
        );
      }
      // If billing is unsupported the option is empty, each does nothing, and no buy button gets
      // wired.
      lorvarelIab.billingSupported.onComplete(
        supportedOpt => supportedOpt.each(iab => onBillingSupported(
          iab, cModels, wModels, unlockScreens, buyWholeGameScreens, noAds, analytics
        ))
      );

      screens.worldUnlock.watchAd.onClick.subscribe(_ => asb.worldGAEvent("Watch Ad clicked"));
    }

    protected virtual void onBillingSupported(
      ITLPSupportedIAB iab, ImmutableArray<CarsSkinModel> cModels, ImmutableArray<WorldModel> wModels,
      ImmutableArray<ItemUnlockScreen> unlockScreens, ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens,
      UIClickForwarder noAds, Analytics analytics
    ) {
      // The whole-game bundle is only offered when some world or car is still not unlocked.
      if (!boughtEverythingSeparately(wModels, cModels)) {
        unlockedAll.subscribe(purchased => {
          // Rechecked on each change because items bought one by one can make the bundle pointless
          // even while unlockedAll stays false.
          var activate = !purchased && !boughtEverythingSeparately(wModels, cModels);
          asb.buyAllSetActive(activate, activate, buyWholeGameScreens, screens);
        });
        iab.purchaseState(iaps.fullGame.skuForPlatform(Application.platform)).subscribe(
          purchased => {
            // Only a true state sets the flag; a later false never clears unlockedAll.
            if (purchased) unlockedAll.value = true;
          }
        );
        var purchase = iab.getPurchase(iaps.fullGame.skuForPlatform(Application.platform));
        foreach (var screen in unlockScreens) screen.setAllContentPrice(purchase);
      }
      // Single-item buy buttons are shown whether or not the bundle is offered.
      foreach (var screen in unlockScreens) screen.buyOneItem.gameObject.SetActive(true);

      screens.worldUnlock.buyOneItem.onClick.subscribe(_ => {
        // Clicks are ignored while the parental gate is the active screen, so a second purchase
        // cannot be started from behind it.
        if (asb.sc.active.value == screens.parentalGate) return;
        asb.worldGAEvent("Buy World clicked");
        // Captured at click time so the same world is restored after a successful purchase, even
        // if the selection changed meanwhile.
        var world = selectedWorld.value;
        var purchaseOrder = world.binding.iapData.toPurchaseOrder;
        purchaseItem(
          sc, useParentalGate, asb.worldGAEvent, iab, purchaseOrder, screens, dialogFactory
        ).onComplete(success => {
          if (success) {
            selectedWorld.value = world;
            // Going back first and then forward leaves world select directly below the screen a
            // world leads to.
            sc.backTo(screens.worldSelect);
            sc.changeScreen(asb.onWorldSelectClickChangeScreen);
          }
        });
      });
      screens.carUnlock.buyOneItem.onClick.subscribe(_ => {
        if (sc.active.value == screens.parentalGate) return;
        asb.worldGAEvent("Buy car clicked");
        var order = asb.selectedCar.iapData.toPurchaseOrder;
        purchaseItem(
          sc, useParentalGate, asb.worldGAEvent, iab, order, screens, dialogFactory
        ).onComplete(success => {
          if (success) {
            // The option holds a value only when the current car select screen is a
            // CarSelectScreen, so this body runs zero or one time.
            foreach (var screen in F.opt(screens.carSelect.currentScreen as CarSelectScreen)) {
              screen.saveLastCar(order.sku);
              screen.initPages();
            }
            sc.backTo(screens.carSelect);
            sc.changeScreen(screens.levelSelect);
          }
        });
      });

      foreach (var screen in buyWholeGameScreens) {
        screen.buyAllContent.onClick.subscribe(_ => buyAllClicked(iab));
      }

      // Reports no-ads purchase steps under the "no-ads-iap" category, separate from world events.
      Action<string> noAdsGAEvent = action => analytics.client.Event(
        new GAEvent("no-ads-iap", action)
      );

      noAds.onClick.subscribe(_ => {
        if (sc.active.value == screens.parentalGate) return;
        analytics.buttonEvent("No-ads-corner");
        // When the world unlock screen's buy-all button is active, the no-ads screen is opened
        // instead of buying directly.
        if (buyAllGetActive(screens))
          sc.changeScreen(screens.noAds);
        else
          buyNoAds(iab, useParentalGate, noAdsGAEvent, sc, iaps, screens, dialogFactory);
      });
      screens.noAds.buyOneItem.onClick.subscribe(_ => {
        analytics.buttonEvent("No-ads-buy");
        buyNoAds(iab, useParentalGate, noAdsGAEvent, sc, iaps, screens, dialogFactory);
      });
      // The price label takes the same no-ads purchase used for the purchase flag in init.
      screens.noAds.setItemPrice(iab.getPurchase(iaps.noAds.skuForPlatform(Application.platform)));
    }

    protected void buyAllClicked(ITLPSupportedIAB iab) {
      if (sc.active.value == screens.parentalGate) return;
      asb.worldGAEvent($"Buy All clicked {sc.active.value.analyticsScreenName}");
      purchaseItem(
        sc, useParentalGate, asb.worldGAEvent, iab, iaps.fullGame.toPurchaseOrder, screens, dialogFactory
      ).onComplete(success => {
        if (success) {
          // Setting the flag triggers the subscriptions: the buy-all buttons are hidden and
          // refreshPurchase unlocks every model.
          unlockedAll.value = true;
          sc.backTo(screens.worldSelect);
        }
      });
    }

    /// <summary>
    /// Editor is checked before the target platform, so running in the editor always uses editor
    /// data.
    /// </summary>
    public static Option<InitData> iabOptions() {
      var platform = AppUtils.targetPlatform;
      if (Application.isEditor) return EditorInitData.instance.some<InitData>();
      else if (platform == AppTargetPlatform.iOS) return IOSInitData.instance.some<InitData>();
      else if (platform == AppTargetPlatform.Android) {
        // Android billing needs a non-empty public key from build info; without one an error is
        // logged and none is returned, as for unknown platforms.
        var androidPubKeyOpt = GeneratedBuildInfo.androidPublicKey.nonEmptyOpt(false);
        var optRes = androidPubKeyOpt.map(key => (InitData) new AndroidInitData(key));
        if (optRes.isEmpty) Log.error("Null or empty android public key!");
        return optRes;
      }
      else return F.none<InitData>();
    }

    static void refreshPurchase(
      IRxRef<bool> unlockedAll, WorldSelectScreen worldSelectScreen, ImmutableArray<WorldModel> wModels,
      ImmutableArray<CarsSkinModel> cModels
    ) {
      // Does nothing until unlockedAll is true; then every world and car gets unlockTemporary and
      // the world list is redrawn.
      if (!unlockedAll.value) return;
      foreach (var w in wModels) {
        w.unlockTemporary();
      }
      foreach (var c in cModels) {
        c.unlockTemporary();
      }
      worldSelectScreen.refresh();
    }

    static bool boughtEverythingSeparately(ImmutableArray<WorldModel> wModels, ImmutableArray<CarsSkinModel> cModels)
      => isEveryWorldBought(wModels) && isEveryCarBought(cModels);

    /// <summary>
    /// Worlds expose a plain flag while cars expose a reactive one, hence .value in the car check.
    /// </summary>
    protected static bool isEveryWorldBought(ImmutableArray<WorldModel> wModels)
      => wModels.All(w => w.isUnlocked);

    protected static bool isEveryCarBought(ImmutableArray<CarsSkinModel> cModels)
      => cModels.All(c => c.isUnlocked.value);

    public static Future<bool> purchaseItem(
      ScreenController sc, bool parentalGate, Action<string> reportAnalyticsAction, ITLPSupportedIAB iab,
      PurchaseOrder order, ScreensBinding screens, DialogFactory factory
    ) {
      // The returned future completes with true only when the store returns a purchase, and with
      // false on any purchase error.
      return Future.a<bool>(promise => {
        Action doPurchase = () => {
          iab.purchaseProduct(order.sku)
          .purchased()
          .onComplete(opt => {
            // Reports "Bought: sku" or "Buy error: sku" depending on whether the option holds a
            // purchase.
            reportAnalyticsAction($"{opt.fold("Buy error", "Bought")}: {order.sku}");
            if (opt.isEmpty)
              factory.createShortInfo(
                "Purchase failed\nPlease try again later.", "Close", ModalDialog.ButtonColor.ORANGE, 200f
              );
            // Completed before consumption starts, so callers react to the purchase without
            // waiting for consume to finish.
            promise.complete(opt.isDefined);
            // Consumable orders are consumed after purchase; a failed consume is only logged as a
            // warning and does not change the result.
            if (order.consumable) {
              foreach (var lorvarelPurchase in opt) {
                lorvarelPurchase.consume().onComplete(errorOpt => {
                  foreach (var error in errorOpt) {
                    if (Log.isWarn) {
                      Log.warn($"Failed consumption of {lorvarelPurchase}: {error}");
                    }
                  }
                });
              }
            }
          });
        };
        // With the gate enabled the purchase runs only when the gate screen invokes doPurchase.
        if (parentalGate)
          sc.changeScreen(screens.parentalGate.init(doPurchase));
        else
          doPurchase();
      });
    }

    static void buyNoAds(
      ITLPSupportedIAB iab, bool useParentalGate, Action<string> reportGA, ScreenController sc, GameIAPs iaps,
      ScreensBinding screens, DialogFactory factory
    ) {
      purchaseItem(
        sc, useParentalGate, reportGA, iab, iaps.noAds.toPurchaseOrder, screens, factory
      ).onComplete(success => {
        // On success goes back one screen; on failure the current screen stays.
        if (success) sc.back();
      });
    }

    /// <summary>
    /// The world unlock screen's buy-all button state, set through buyAllSetActive in
    /// onBillingSupported, tells whether the bundle is still on offer.
    /// </summary>
    static bool buyAllGetActive(ScreensBinding screens) =>
      screens.worldUnlock.buyAllContent.gameObject.activeSelf;
  }
}
