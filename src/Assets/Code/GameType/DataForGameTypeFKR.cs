/*
 * Holds the currency pieces of the coin edition, set in the inspector, and hands its coin packs to
 * the base class as the edition's purchases.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Currency;
using Assets.Code.Screens.Coins;
using Assets.Code.Screens.Lottery;
using com.beltelor.LORVARELGame.Purchases;

namespace Assets.Code.GameType {
  /// <summary>The FKRs edition: coins, their shop, the box and the lottery.</summary>
  public class DataForGameTypeFKR : DataForGameType {
    /// <summary>
    /// Serializable so Unity fills these references from the scene or prefab.
    /// </summary>
    [Serializable]
    public class CurrencyModule {
      public GlobalCurrency currencyManager;
      public BuyCoinsScreen buyCoinsScreen;
      public BuyBoxScreen buyBoxScreen;
      public LotteryScreen lotteryScreen;
      public BuyBoxButton lotteryButton;
      public List<IAPWithAmountAndExtraAmount> buyCoins;
    }

    public CurrencyModule currencyModule;

    protected override IEnumerable<IAP> editionIaps => currencyModule.buyCoins;
  }
}
