using System;
using System.Linq;
using Assets;
using Assets.Code;
using Assets.Code.Screens;
using Assets.Code.Screens.Coins;
using Assets.Code.Screens.Lottery;
using Assets.Code.Screens.Unlock;
using Example;
using OnePF;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using Screen = Assets.Code.Screens.Screen;

/// <summary>The FKRs edition's coins, buy box, lottery, coin packs and worlds, clicked through as a player would.</summary>
[Collection("Engine")]
public class FkrsTests {
  static Screen click(string name) => StartTests.click(name);

  static void coins(uint n) => Assert.Contains($"currencyText: {n}\n", Host.screen().Replace("\r", ""));

  static int locked() => Engine.onScreen().Count(go => go.GetComponent<Text>()?.text.EndsWith("(locked)") == true);

  /// <summary>The lottery's car buttons that still show a price.</summary>
  static GameObject[] forSale() => Engine.onScreen()
    .Where(go => go.name == "carButton" && go.GetComponentsInChildren<Text>(false).Any(t => t.text == "1000")).ToArray();

  /// <summary>The game started again on the same prefs.</summary>
  static void restart() {
    Host.setup(GameFlavor.PRODUCTION, RuntimePlatform.LinuxEditor, PlayerPrefs.file);
    Host.start();
    Assert.True(Engine.runUntil(() => !Host.loading && Host.activeScreen != null, 60));
    Engine.runFor(.5f);
  }

  static void payNextPack(string pack) {
    OpenIAB.nextPurchaseSucceeds();
    click(pack);
    MenuTests.answerGate(true);
    Assert.True(Engine.runUntil(() => !(Host.activeScreen is BuyCoinsScreen), 30));
  }

  [Fact]
  public void F2_theBoxCostsItsPriceTheFirstCarIsFreeOthersCostCoinsAndAShortRoundEndsWithGreat() {
    StartTests.start(coins: 2000);
    click("start");
    click("hills");
    Assert.IsType<BuyBoxScreen>(click("BoxButton"));
    Assert.IsType<LotteryScreen>(click("buyBoxButton"));
    coins(1500);
    Assert.DoesNotContain("Back", Host.screen());
    click("LotteryBox");
    Engine.runFor(3.5f);
    Assert.Equal(2, forSale().Length);
    Engine.click(forSale()[0]);
    Engine.runFor(.5f);
    coins(500);
    Engine.click(forSale().Single());
    Engine.runFor(.5f);
    Assert.Contains("Not enough coins.", Host.screen());
    click("No");
    click("Great");
    Engine.runFor(1);
    Assert.IsType<CarSelectScreenForwarder>(Host.activeScreen);
    Assert.Equal(1, locked());

    // The first round after a restart with one locked car left: one box, and the round still ends.
    restart();
    coins(500);
    click("start");
    click("hills");
    click("BoxButton");
    click("buyBoxButton");
    click("LotteryBox");
    Engine.runFor(2);
    Assert.Empty(Engine.errors);
    click("Great");
    Engine.runFor(1);
    Assert.IsType<CarSelectScreenForwarder>(Host.activeScreen);
    Assert.Equal(0, locked());
    Assert.DoesNotContain("BoxButton", Host.screen());
  }

  [Fact]
  public void F2_F3_tooFewCoinsForTheBoxOffersCoinsAnUnpaidPackFailsAndThePlayerGetsBack() {
    StartTests.start(coins: 300);
    click("start");
    click("hills");
    click("BoxButton");
    click("buyBoxButton");
    Assert.Contains("Not enough coins.", Host.screen());
    Assert.IsType<BuyCoinsScreen>(click("Yes"));
    click("pack1");
    MenuTests.answerGate(true);
    Engine.runFor(1);
    Assert.Contains("Purchase failed", Host.screen());
    click("Close");
    Assert.IsType<BuyBoxScreen>(click("closeButton"));
    coins(300);
    Assert.IsType<CarSelectScreenForwarder>(click("closeButton"));
  }

  [Fact]
  public void F3_aPaidPackFromTheWalletCreditsItsCoinsAndBonusAndGoesBack() {
    StartTests.start(coins: 5);
    Engine.runFor(.5f);  // the shop's own start-up tween
    Assert.IsType<BuyCoinsScreen>(click("buyCoins"));
    Assert.Contains("pack2 (7000 + 1000 free! 2.99 EUR)", Host.screen());
    payNextPack("pack2");
    Assert.IsType<StartScreen>(Host.activeScreen);
    coins(8005);
  }

  [Fact]
  public void F4_aWorldBoughtWithCoinsAfterTheConfirmationStaysAfterARestart() {
    StartTests.start(coins: 5500);
    click("start");
    var world = StartTests.lockedWorld();
    click(world);
    click("buyWithCoins");
    Assert.IsType<WorldUnlockScreen>(click("No"));
    coins(5500);
    click("buyWithCoins");
    click("Yes");

    restart();
    coins(500);
    click("start");
    Assert.IsType<CarSelectScreenForwarder>(click(world));
  }

  [Fact]
  public void F4_coinsBoughtFromTheWorldPromptBuyTheWorld() {
    StartTests.start(coins: 4000);
    click("start");
    click(StartTests.lockedWorld());
    click("buyWithCoins");
    click("Yes");
    payNextPack("pack1");
    Assert.IsType<WorldUnlockScreen>(Host.activeScreen);
    Assert.Contains("spend 5000 coins", Host.screen());
    Assert.IsType<CarSelectScreenForwarder>(click("Yes"));
    Assert.Equal(1000, PlayerPrefs.GetInt("currency-total"));
  }

  [Fact]
  public void F4_beforeAdsTheUnlockOffersNoAdAndTodaysWorldIsFreeForTheDay() {
    StartTests.start();
    click("start");
    var worlds = Object.FindObjectOfType<Main>().gameData.worlds.Select(w => w.prefix).ToArray();
    var today = worlds[DateTime.Now.DayOfYear % worlds.Length];
    Assert.False(Engine.onScreen().Single(go => go.name == today).GetComponent<Text>().text.EndsWith("(locked)"));
    Assert.Equal(today == worlds[0] ? 2 : 1, locked());
    Assert.IsType<WorldUnlockScreen>(click(StartTests.lockedWorld()));
    Assert.DoesNotContain("watchAd", Host.screen());
  }

  [Fact]
  public void F5_aLockedCarsCoinButtonOpensTheBuyBox() {
    StartTests.start();
    click("start");
    click("hills");
    click("Pickup");
    Assert.IsType<BuyBoxScreen>(click("buyWithCoins"));
    Assert.IsType<CarUnlockScreen>(click("closeButton"));
  }
}
