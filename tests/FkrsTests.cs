using System;
using System.Linq;
using Assets;
using Assets.Code;
using Assets.Code.Currency;
using Assets.Code.Models;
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
  internal static void restart() {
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
  public void theBoxCostsItsPriceTheFirstCarIsFreeOthersCostCoinsAndAShortRoundEndsWithGreat() {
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
  public void tooFewCoinsForTheBoxOffersCoinsAnUnpaidPackFailsAndThePlayerGetsBack() {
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
  public void aPaidPackFromTheWalletCreditsItsCoinsAndBonusAndGoesBack() {
    StartTests.start(coins: 5);
    Engine.runFor(.5f);  // the shop's own start-up tween
    Assert.IsType<BuyCoinsScreen>(click("buyCoins"));
    Assert.Contains("pack2 (7000 + 1000 free! 2.99 EUR)", Host.screen());
    payNextPack("pack2");
    Assert.IsType<StartScreen>(Host.activeScreen);
    coins(8005);
  }

  [Fact]
  public void aWorldBoughtWithCoinsAfterTheConfirmationStaysAfterARestart() {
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
  public void coinsBoughtFromTheWorldPromptBuyTheWorld() {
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
  public void beforeAdsTheUnlockOffersNoAdAndTodaysWorldIsFreeForTheDay() {
    StartTests.start();
    click("start");
    var worlds = Object.FindObjectOfType<Main>().gameData.worlds.Select(w => w.prefix).ToArray();
    var today = worlds[DateTime.Now.DayOfYear % worlds.Length];
    Assert.False(Engine.onScreen().Single(go => go.name == today).GetComponent<Text>().text.EndsWith("(locked)"));
    Assert.Equal(today == worlds[0] ? 2 : 1, locked());
    Assert.IsType<WorldUnlockScreen>(click(StartTests.lockedWorld()));
    Assert.DoesNotContain("watchAd", Host.screen());
  }

  static int flyingCoins() => Engine.onScreen().Count(go => go.name == "coinPrefab(Clone)");

  /// <summary>The won coins' ad answered so; the coins fly into the wallet and are gone. How many times the won coins it credits.</summary>
  static int coinsCredited(string adAnswer) {
    Assert.True(Engine.runUntil(() => Host.screen().Contains("doubleCoins"), 10), Host.screen());
    var won = int.Parse(Object.FindObjectOfType<WinningsBox>().coinAmountText.text);
    var before = PlayerPrefs.GetInt("currency-total");
    click("doubleCoins");
    click(adAnswer);
    Assert.True(Engine.runUntil(() => flyingCoins() > 0, 5));
    Assert.True(Engine.runUntil(() => Host.screen().Contains("next"), 10), Host.screen());
    Assert.Equal(0, flyingCoins());
    return (PlayerPrefs.GetInt("currency-total") - before) / won;
  }

  [Fact]
  public void aWatchedRewardedAdDoublesTheWonCoinsAndAnUnwatchedOneDoesNot() {
    StartTests.start();
    // With every car of the world's type owned, the prize box holds coins.
    foreach (var car in new[] {"pickup", "monster", "buggy"}) PlayerPrefs.SetInt("car-permanent|fkrs.car." + car, 1);
    restart();
    PlayTests.toLevel1();
    click("Back");
    // Ads are up from the second level load.
    click("level 1");
    Host.hold("gas", 7);
    click("No");  // the interstitial
    Assert.Equal(2, coinsCredited("Yes"));
    click("restart");
    Host.hold("gas", 7);
    click("No");
    Assert.Equal(1, coinsCredited("No"));
    Assert.Empty(Engine.errors);
  }

  [Fact]
  public void aRewardedAdUnlocksAWorldForAWhileAndAnUnlockRunOutDuringALevelSaysTimeOver() {
    StartTests.start();
    PlayTests.toLevel1();
    click("Back");
    click("Back");
    Assert.IsType<WorldSelectScreen>(click("Back"));
    WorldModel world = null;
    Object.FindObjectOfType<WorldSelectScreen>().worldClick.subscribe(w => world = w);
    var name = StartTests.lockedWorld();
    click(name);
    click("Back");
    // A timed unlock, as the ad gives, of one second runs out while its level is played.
    world.unlockTimed(1);
    Assert.IsType<CarSelectScreenForwarder>(click(name));
    click("Jeep");
    click("level 1");
    Host.hold("gas", 7);
    Assert.Contains("Time over", Host.screen());
    Assert.IsType<WorldUnlockScreen>(Host.activeScreen);
    click("Close");
    click("No");  // the interstitial that the won level asked for

    // Ads are up since that second level load: a watched ad opens the world for the configured 90 s.
    click("watchAd");
    Assert.IsType<CarSelectScreenForwarder>(click("Yes"));
    Assert.InRange(world.tempUnlockTime - Time.time, 85, 90);
    Assert.IsType<WorldSelectScreen>(click("Back"));
    Assert.False(Engine.onScreen().Single(go => go.name == name).GetComponent<Text>().text.EndsWith("(locked)"));
  }

  [Fact]
  public void aLockedCarsCoinButtonOpensTheBuyBox() {
    StartTests.start();
    click("start");
    click("hills");
    click("Pickup");
    Assert.IsType<BuyBoxScreen>(click("buyWithCoins"));
    Assert.IsType<CarUnlockScreen>(click("closeButton"));
  }
}
