using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Assets;
using Assets.Code;
using Assets.Code.Configuration;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.Forwarded;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using Example;
using OnePF;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;
using Screen = Assets.Code.Screens.Screen;

/// <summary>The Advanced edition: fuel, the level info panel and the level finished screen, played from the start.</summary>
[Collection("Engine")]
public class AdvancedTests {
  static Screen click(string name) => StartTests.click(name);
  static string screen => Host.screen();
  static int fuel => PlayerPrefs.GetInt("advanced|fuel");

  /// <summary>Starts the game as a player who has this much fuel left, the tank last refilled that long ago.</summary>
  static void start(int fuel, double refilledSecondsAgo = 0) {
    Host.setup(GameFlavor.ADVANCED, RuntimePlatform.LinuxEditor, Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json"));
    PlayerPrefs.SetInt("advanced|fuel", fuel);
    PlayerPrefs.SetString("advanced|lastRefill",
      DateTime.Now.AddSeconds(-refilledSecondsAgo).ToBinary().ToString(CultureInfo.InvariantCulture));
    Host.start();
    Assert.True(Engine.runUntil(() => !Host.loading && Host.activeScreen != null, 60), string.Join("\n", Engine.errors));
  }

  static void toLevelSelect(string world = "hills") {
    click("start");
    click(world);
    Assert.IsType<LevelSelectScreenForwarder>(click("Jeep"));
  }

  static Screen play(string level) {
    click(level);
    return click("playButton");
  }

  /// <summary>The level ends as the play screen reports it.</summary>
  static void finish(bool won, float time, int stars = 0, bool perfectRun = false) {
    var finished = typeof(PlayScreen).GetField("_finished", BindingFlags.Instance | BindingFlags.NonPublic);
    ((Subject<LevelCompletedData>) finished.GetValue(Object.FindObjectOfType<PlayScreen>())).push(new LevelCompletedData(
      won, 0, stars, 0, time, 60, F.some(new LevelCompletedAdvancedData(0, 0, perfectRun)), 0
    ));
    Engine.runFor(won ? 4.5f : .5f);
    if (screen.Contains("Interstitial shown?")) click("No");
  }

  [Fact]
  public void S1_advancedStartsToTheStartScreenAndLeadsToItsLevelSelect() {
    StartTests.start(flavor: GameFlavor.ADVANCED);
    Assert.IsType<StartScreen>(Host.activeScreen);
    Assert.False(SceneManager.GetSceneByName("Loader").isLoaded);
    toLevelSelect();
    Assert.Contains("level 1 (1), level 2, level 3, refillButton", screen);
    Assert.Empty(Engine.errors);
  }

  [Fact]
  public void V1_aLevelCostsOneFuelAndAnEmptyTankOpensTheRefillPanel() {
    start(fuel: 2);
    toLevelSelect();
    Assert.IsType<PlayScreen>(play("level 1"));
    Assert.True(SceneManager.GetSceneByName("hills-1").isLoaded);
    Assert.Equal(1, fuel);
    finish(won: false, time: 20);
    Assert.IsType<PlayScreen>(click("restart"));
    Assert.Equal(0, fuel);
    finish(won: false, time: 20);
    Assert.IsType<LevelSelectScreenForwarder>(click("restart"));
    Assert.Contains("buyRefill, watchVideo, closeButton", screen);
    Assert.DoesNotContain("freeRefill", screen);
    Assert.Equal(0, fuel);

    click("buyRefill");
    Assert.Contains("Purchase failed", screen);
    click("Close");
    Assert.Equal(0, fuel);
    click("watchVideo");
    click("Yes");
    Assert.Equal(1, fuel);
    Assert.DoesNotContain("watchVideo", screen);

    click("refillButton");
    OpenIAB.nextPurchaseSucceeds();
    click("buyRefill");
    Assert.Equal(5, fuel);
    Assert.DoesNotContain("buyRefill", screen);
  }

  [Fact]
  public void V1_aConfigWithFreeRefillsOffersThemInsteadOfTheStoreAndTheAd() {
    start(fuel: 0);
    toLevelSelect();
    var levelSelect = (LevelSelectScreenAdvanced) Object.FindObjectOfType<LevelSelectScreenForwarder>().currentScreen;
    levelSelect.initAdvanced(new AdvancedGameModel(
      new AdvancedSettings(5, 240, true), (DataForGameTypeAdvanced) Object.FindObjectOfType<Main>().gameData
    ));
    play("level 1");
    Assert.Contains("freeRefill, closeButton", screen);
    Assert.DoesNotContain("buyRefill", screen);
    click("freeRefill");
    Assert.Equal(5, fuel);
    Assert.DoesNotContain("freeRefill", screen);
  }

  [Fact]
  public void V1_fuelRefillsByTheClockAndTheRefillPanelCountsDown() {
    start(fuel: 0, refilledSecondsAgo: 2 * 240 + 10);
    Engine.runFor(1.5f);
    Assert.Equal(2, fuel);
    toLevelSelect();
    click("refillButton");
    Assert.Matches(new Regex(@"timeUntilRefill: 3:[0-5]\d"), screen);
  }

  [Fact]
  public void V1_anotherWorldsLevelSelectKeepsTheFuelRules() {
    start(fuel: 0);
    click("start");
    click("canyon");
    OpenIAB.nextPurchaseSucceeds();
    click("buyOneItem");
    Assert.IsType<LevelSelectScreenForwarder>(click("Jeep"));
    play("level 1");
    Assert.Contains("buyRefill, watchVideo, closeButton", screen);
    Assert.False(SceneManager.GetSceneByName("canyon-1").isLoaded);
  }

  [Fact]
  public void V2_theInfoPanelAndTheFinishedScreenShowGoalsStarsBestTimeAndRecord() {
    start(fuel: 5);
    toLevelSelect();
    click("level 1");
    Assert.Contains("levelName: Level 1\n  text: Level Completed\n  text: Finish in 60 s\n  text: Collect the star\n  text: Perfect Run", screen);
    Assert.DoesNotContain("✓", screen);
    Assert.IsType<PlayScreen>(click("playButton"));

    finish(won: true, time: 30.04f, stars: 1, perfectRun: true);
    var finished = Assert.IsType<LevelFinishedScreenForwarder>(Host.activeScreen);
    Assert.Contains("text: Finish in 60 s\n  checkActive: ✓\n  text: Collect the star\n  checkActive: ✓\n  text: Perfect Run\n"
      + "  checkActive: ✓\n  timeText: 0:30.0\n  bestTime: BEST 0:30.0\n  levelLabel: Level 1\n  newRecord: New record!", screen);
    Assert.All(finished.GetComponentsInChildren<StarWithParticlesBinding>(false), s => Assert.Equal(Vector3.one, s.animation.transform.localScale));
    click("home");
    Assert.Contains("level 1 (★ ★ ★ ★ 1), level 2 (2)", screen);

    Assert.IsType<PlayScreen>(play("level 1"));
    finish(won: true, time: 45);
    Assert.Contains("bestTime: BEST 0:30.0", screen);
    Assert.DoesNotContain("New record!", screen);
    Assert.Matches(new Regex("Finish in 60 s\n  checkActive: ✓\n.*Collect the star\n  checkGotPreviously: ✓ before", RegexOptions.Singleline), screen);
    click("next");
    Assert.Contains("levelName: Level 2\n  text: Level Completed\n  text: Do 1 backflips\n  text: Finish in 50 s", screen);
  }
}
