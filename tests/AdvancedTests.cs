/*
 * Plays the Advanced flavor end to end through Host, checking the fuel cost of levels, refills,
 * level goals, stars and best times. start() writes the fuel and the last refill time into a fresh
 * PlayerPrefs file before Host.start, then waits for the first screen. The helpers chain together
 * as toLevelSelect, play and drive. Every assertion reads either the screen dump from Host.screen
 * or the saved prefs.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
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
  /// <summary>
  /// Returns the screen that is active after the click, which lets tests check its type.
  /// </summary>
  static Screen click(string name) => StartTests.click(name);
  static string screen => Host.screen();
  /// <summary>
  /// Read straight from PlayerPrefs, so the assertions check the saved value rather than what the
  /// screen shows.
  /// </summary>
  static int fuel => PlayerPrefs.GetInt("advanced|fuel");

  /// <summary>Starts the game as a player who has this much fuel left, the tank last refilled that long ago.</summary>
  static void start(int fuel, double refilledSecondsAgo = 0) {
    Host.setup(GameFlavor.ADVANCED, RuntimePlatform.LinuxEditor, Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json"));
    PlayerPrefs.SetInt("advanced|fuel", fuel);
    // Stored as DateTime.ToBinary in invariant culture; for example, refilledSecondsAgo 490 puts
    // the last refill 8 min 10 s in the past.
    PlayerPrefs.SetString("advanced|lastRefill",
      DateTime.Now.AddSeconds(-refilledSecondsAgo).ToBinary().ToString(CultureInfo.InvariantCulture));
    Host.start();
    // Allows up to 60 s of loading; on failure the message lists Engine.errors.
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

  /// <summary>Holds the pedals in turn (gas or brake, seconds) until the level finished screen shows its buttons.</summary>
  static string drive(params (string pedal, float seconds)[] presses) {
    foreach (var (pedal, seconds) in presses) Host.hold(pedal, seconds);
    // "home" also matches the failed panel's "home2", so both outcomes end the wait. The extra 0.3
    // s lets the editor's fake interstitial ask, and the test answers No.
    Assert.True(Engine.runUntil(() => screen.Contains("home"), 10), screen);
    Engine.runFor(.3f);
    if (screen.Contains("Interstitial shown?")) click("No");
    return screen;
  }

  static Vector3[] starScales =>
    Object.FindObjectOfType<LevelFinishedScreenAdvanced>().GetComponentsInChildren<StarWithParticlesBinding>(true).Select(s => s.animation.transform.localScale).ToArray();

  [Fact]
  public void advancedStartsToTheStartScreenAndLeadsToItsLevelSelect() {
    StartTests.start(flavor: GameFlavor.ADVANCED);
    Assert.IsType<StartScreen>(Host.activeScreen);
    Assert.False(SceneManager.GetSceneByName("Loader").isLoaded);
    toLevelSelect();
    // Only level 1 is open, and its label shows the level number in brackets.
    Assert.Contains("level 1 (1), level 2, level 3, refillButton", screen);
    click("Back");
    click("Pickup");
    Assert.DoesNotContain("buyWithCoins", screen); // coins are FKRs' only
    Assert.Empty(Engine.errors);
  }

  [Fact]
  public void aLevelCostsOneFuelALostRunSavesNoStarAndAnEmptyTankOpensTheRefillPanel() {
    start(fuel: 2);
    toLevelSelect();
    // Starting a level takes one fuel, so 2 becomes 1.
    Assert.IsType<PlayScreen>(play("level 1"));
    Assert.True(SceneManager.GetSceneByName("hills-1").isLoaded);
    Assert.Equal(1, fuel);
    // Reversing off the ground's end: the level is lost, with no goal, star or best time.
    Assert.Contains("levelFailed: Level 1 Failed\n  buttons: restart2, home2", drive(("brake", 4)));
    Assert.DoesNotContain("✓", screen);
    Assert.DoesNotContain("BEST", screen);
    Engine.runFor(1);
    Assert.All(starScales, s => Assert.Equal(Vector3.zero, s));
    // The key is spelled "achievments", so any change to it must match the game's spelling.
    Assert.Equal(0, PlayerPrefs.GetInt("achievments|hills-1"));
    Assert.IsType<PlayScreen>(click("restart2"));
    // A restart costs fuel too, so 1 becomes 0.
    Assert.Equal(0, fuel);
    drive(("brake", 4));
    // With an empty tank, restarting returns to level select and opens the refill panel.
    Assert.IsType<LevelSelectScreenForwarder>(click("restart2"));
    Assert.Contains("buyRefill, watchVideo, closeButton", screen);
    // Free refills appear only when the settings turn them on, as the next test does.
    Assert.DoesNotContain("freeRefill", screen);
    click("closeButton");
    Assert.Contains("level 1 (1), level 2, level 3", screen);

    click("refillButton");
    click("buyRefill");
    // Without nextPurchaseSucceeds the store purchase fails and fuel stays at 0.
    Assert.Contains("Purchase failed", screen);
    click("Close");
    Assert.Equal(0, fuel);
    click("watchVideo");
    click("Yes");
    // Watching the video to the end ("Yes") gives one fuel, and the offer then leaves the panel.
    Assert.Equal(1, fuel);
    Assert.DoesNotContain("watchVideo", screen);

    click("refillButton");
    OpenIAB.nextPurchaseSucceeds();
    click("buyRefill");
    // A successful purchase fills the tank to 5 and removes the buy button.
    Assert.Equal(5, fuel);
    Assert.DoesNotContain("buyRefill", screen);
  }

  [Fact]
  public void aConfigWithFreeRefillsOffersThemInsteadOfTheStoreAndTheAd() {
    start(fuel: 0);
    toLevelSelect();
    var levelSelect = (LevelSelectScreenAdvanced) Object.FindObjectOfType<LevelSelectScreenForwarder>().currentScreen;
    // Replaces the level select's model with settings whose last argument is true; from then on
    // the empty tank offers freeRefill, which fills to 5.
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
  public void fuelRefillsByTheClockAndTheRefillPanelCountsDown() {
    // 490 s is two whole 240 s periods plus 10 s, so two fuel arrive within the 1.5 s of running.
    // The third is 230 s (3:50) away, minus the time the test has used, so it still shows 3:xx.
    start(fuel: 0, refilledSecondsAgo: 2 * 240 + 10);
    Engine.runFor(1.5f);
    Assert.Equal(2, fuel);
    toLevelSelect();
    click("refillButton");
    Assert.Matches(new Regex(@"timeUntilRefill: 3:[0-5]\d"), screen);
  }

  [Fact]
  public void anotherWorldsLevelSelectKeepsTheFuelRules() {
    start(fuel: 0);
    click("start");
    click("canyon");
    // The purchase made here unlocks the canyon; the empty tank must still stop level 1 from
    // loading.
    OpenIAB.nextPurchaseSucceeds();
    click("buyOneItem");
    Assert.IsType<LevelSelectScreenForwarder>(click("Jeep"));
    play("level 1");
    Assert.Contains("buyRefill, watchVideo, closeButton", screen);
    Assert.False(SceneManager.GetSceneByName("canyon-1").isLoaded);
  }

  [Fact]
  public void playedLevelsShowGoalsStarsBestTimeAndRecordAndCountFlips() {
    start(fuel: 5);
    toLevelSelect();
    click("level 1");
    Assert.Contains("levelName: Level 1\n  text: Level Completed\n  text: Finish in 60 s\n  text: Finish in 10 s\n  text: Perfect Run", screen);
    Assert.DoesNotContain("✓", screen);
    Assert.IsType<PlayScreen>(click("playButton"));

    // One press of the gas to the finish line: every goal and star, and a record.
    var time = Regex.Match(drive(("gas", 5)), @"timeText: (0:0\d\.\d)").Groups[1].Value;
    Assert.Contains("text: Finish in 60 s\n  checkActive: ✓\n  text: Finish in 10 s\n  checkActive: ✓\n  text: Perfect Run\n"
      + $"  checkActive: ✓\n  timeText: {time}\n  bestTime: BEST {time}\n  levelLabel: Level 1\n  newRecord: New record!", screen);
    Assert.All(starScales, s => Assert.Equal(Vector3.one, s));
    click("home");
    // Each earned goal adds a star to level 1's label, and level 2 opens.
    Assert.Contains("level 1 (★ ★ ★ ★ 1), level 2 (2)", screen);

    // Slower (gas, brake, gas again): no record, and the perfect run stays from before.
    Assert.IsType<PlayScreen>(play("level 1"));
    // Gas, brake and gas again is slower: the earlier best time stays, and the perfect run is
    // marked as earned before.
    drive(("gas", 1), ("brake", 1), ("gas", 6));
    Assert.Contains($"bestTime: BEST {time}", screen);
    Assert.DoesNotContain("New record!", screen);
    Assert.Contains("text: Finish in 10 s\n  checkActive: ✓\n  text: Perfect Run\n  checkGotPreviously: ✓ before", screen);
    click("next");
    Assert.Contains("levelName: Level 2\n  text: Level Completed\n  text: Do 1 backflips\n  text: Finish in 50 s", screen);

    // Level 2 ends past a ramp: the gas held in the air turns the car over once before the finish line.
    Assert.IsType<PlayScreen>(click("playButton"));
    // Holding the gas for 7 s earns the single backflip goal.
    Assert.Contains("text: Do 1 backflips\n  checkActive: ✓", drive(("gas", 7)));
    click("next");
    Assert.Contains("levelName: Level 3\n  text: Level Completed\n  text: Do 2 frontflips", screen);
  }
}
