/*
 * Adapts the shared purchase setup to the pony game type. After the base billing setup, both the
 * pony screen's buy-all button and clicks on locked items send the player into the same whole-game
 * purchase flow through buyAllClicked. The screen init part is stored only to reach the pony
 * screen; all other dependencies go straight to the base class.
 */
using System.Collections.Immutable;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.Unlock;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame;

namespace Assets.Code.Init {
  public class PurchasesInitPartPony : PurchasesInitPart {
    readonly ScreensInitPartPony screenInitPart;
    public PurchasesInitPartPony(
      ImmutableArray<CarsSkinModel> cModels, ImmutableArray<WorldModel> wModels, 
      Future<LORVARELAds> adsF, ScreensBinding screens, GameIAPs iaps, ITLPIAB iab, 
      ScreensInitPartPony screenInitPart, UIClickForwarder noAds, IRxRef<bool> unlockedAll, 
      ImmutableArray<ItemUnlockScreen> unlockScreens,
      ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens, Analytics analytics,
      DialogFactory dialogFactory
    ) : base(
      cModels, wModels, adsF, screens, iaps, iab, screenInitPart, noAds, unlockedAll,
      unlockScreens, buyWholeGameScreens, analytics, dialogFactory
    ) {
      this.screenInitPart = screenInitPart;
    }

    protected override void onBillingSupported(ITLPSupportedIAB iab, ImmutableArray<CarsSkinModel> cModels, ImmutableArray<WorldModel> wModels, 
      ImmutableArray<ItemUnlockScreen> unlockScreens, ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens, 
      UIClickForwarder noAds, Analytics analytics) {
      // The base setup runs first; the pony handlers below are added only when billing is
      // supported.
      base.onBillingSupported(iab, cModels, wModels, unlockScreens, buyWholeGameScreens, noAds, analytics);
      var ponyScreen = screenInitPart.ponyScreen;
      ponyScreen.buyAll.onClick.subscribe(_ => buyAllClicked(iab));
      // A locked item records its own analytics event, then opens the same buy-all flow as the
      // button.
      ponyScreen.onLockedItemClick.subscribe(_ => {
        analytics.buttonEvent("Locked item");
        buyAllClicked(iab);
      });
    }
  }
}
