/*
 * Start-up and general screen tests of the FKRs edition, plus helpers that the other game test
 * classes share. start sets up the host with a fresh or given preferences file and a coin total,
 * then runs frames until loading ends and a screen is active, collecting the loader statuses on
 * the way. click clicks a named object and runs half a second of frames before reporting the
 * active screen. The tests check the loader stages, delayed config and ads, back navigation,
 * dialogs, rate-us, promo codes, the delayed subsystem and the editor's physics bar.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets;
using Assets.Code;
using Assets.Code.Screens;
using Assets.Code.Init;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.Unlock;
using BatchSdk;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Screen = Assets.Code.Screens.Screen;

/// <summary>The FKRs edition started as the example starts it: the Loader scene, then the frame loop.</summary>
[Collection("Engine")]
public class StartTests {
  /// <summary>
  /// Loader messages in the order they must appear; each status also carries a bracketed percentage
  /// after its text.
  /// </summary>
  static readonly string[] stages = {
    "Starting...", "Asking for the latest settings...", "Loading the game...", "Tuning the engines...",
    "Waiting for the settings...", "Reading the settings...", "Opening the shop...", "Parking the cars...",
    "Checking promo codes...", "Painting the billboards...", "Building the menus...", "Stocking the shop...",
    "Starting the music...", "Sweeping the track...", "Ready!"
  };

  internal static List<string> start(int coins = 0, GameFlavor flavor = GameFlavor.PRODUCTION, string prefs = null) {
    Host.setup(flavor, RuntimePlatform.LinuxEditor, prefs ?? Path.Combine(Path.GetTempPath(), System.Guid.NewGuid() + ".json"));
    PlayerPrefs.SetInt("currency-total", coins);
    Host.start();
    var statuses = new List<string>();
    // Runs up to 60 seconds. A status is kept only when it differs from the last one kept, so each
    // change is recorded once.
    Assert.True(Engine.runUntil(() => {
      var s = Host.loaderStatus();
      if (s != null && (statuses.Count == 0 || statuses[statuses.Count - 1] != s)) statuses.Add(s);
      // Done once the loader has finished and a screen is active.
      return !Host.loading && Host.activeScreen != null;
    }, 60), "the start screen did not show: " + string.Join("\n", Engine.errors));
    return statuses;
  }

  internal static Screen click(string name) {
    // Fails at once if nothing of that name is on screen; the half second lets transitions finish
    // before the active screen is read.
    Assert.True(Host.click(name), $"nothing named {name} on screen");
    Engine.runFor(.5f);
    return Host.activeScreen;
  }

  /// <summary>A world that is neither bought nor unlocked for today.</summary>
  internal static string lockedWorld() =>
    Engine.onScreen().First(go => go.GetComponent<Text>()?.text.EndsWith("(locked)") == true).name;

  /// <summary>
  /// Drops the "(Clone)" suffix that instantiated objects carry, so prefab names match.
  /// </summary>
  static bool onScreen(string name) => Engine.onScreen().Any(go => go.name.Replace("(Clone)", "") == name);

  [Fact]
  public void fkrsStartsStageByStageToTheStartScreenAndRemovesTheLoader() {
    var statuses = start();
    // Cuts each status at its last " [": for a status such as "Starting... [5%]" the text is
    // "Starting...". The texts, with repeats removed, must equal stages.
    var texts = statuses.Select(s => s.Substring(0, s.LastIndexOf(" ["))).Distinct().ToList();
    Assert.Equal(stages, texts);
    // The number between the last "[" and "%]" is the progress. It must never fall, and it must
    // end above 90.
    var bar = statuses.Select(s => int.Parse(s.Substring(s.LastIndexOf('[') + 1).TrimEnd('%', ']'))).ToList();
    Assert.Equal(bar.OrderBy(p => p), bar);
    Assert.True(bar.Last() > 90);
    Assert.IsType<StartScreen>(Host.activeScreen);
    Assert.False(SceneManager.GetSceneByName("Loader").isLoaded);
    Assert.Empty(Engine.errors);
  }

  [Fact]
  public void theTlpgameConfigAndAdsWaitForTheConfiguredLevelLoads() {
    start();
    // Three more seconds of frames give the config fetch time to finish.
    Engine.runFor(3);
    // The game config says: the tlpgame config at the first level load, ads at the second. Before
    // any level, the start screen's more-games link (which needs that config) and the no-ads
    // corner button (which needs ads) stay hidden although the config has been fetched.
    Assert.False(onScreen("moreGames"));
    Assert.False(onScreen("noAds"));
    // The rate button depends on neither, so it is shown.
    Assert.True(onScreen("rate"));
  }

  [Fact]
  public void playLeadsToWorldSelectAndRateUsAsks() {
    start();
    Assert.IsType<WorldSelectScreen>(click("start"));
    click("Back");
    click("rate");
    Assert.Contains("Do you like the game?", Host.screen());
    // Before the tlpgame config (at the first level load) there is no link to rate at: the game asks again.
    click("Rate");
    Assert.DoesNotContain("Do you like the game?", Host.screen());
    // No URL is opened, and rate-us is not saved as rated.
    Assert.Empty(Engine.openedUrls);
    Assert.Equal(0, PlayerPrefs.GetInt("rate-us-rated"));
  }

  [Fact]
  public void backReturnsThroughTheHistoryAndIsHiddenOnTheStartScreen() {
    start();
    Assert.False(onScreen("Back"));
    click("start");
    // Back pops one screen each time: unlock and car select both return to world select, and world
    // select returns to start.
    Assert.IsType<WorldUnlockScreen>(click(lockedWorld()));
    Assert.IsType<WorldSelectScreen>(click("Back"));
    Assert.IsType<CarSelectScreenForwarder>(click("hills"));
    Assert.IsType<WorldSelectScreen>(click("Back"));
    Assert.IsType<StartScreen>(click("Back"));
    Assert.False(onScreen("Back"));
  }

  [Fact]
  public void dialogsShowTextAndButtonsAndBackClosesTheNewest() {
    start();
    click("start");
    click(lockedWorld());
    // The coin total was started at 0, so buying with coins is refused.
    click("buyWithCoins");
    Assert.Contains("text: Not enough coins.", Host.screen());
    // The refusal dialog has either a No or a Close button; either one closes it and returns to
    // the world unlock screen.
    Assert.IsType<WorldUnlockScreen>(click(Host.screen().Contains("(No)") ? "No" : "Close"));
    Assert.DoesNotContain("[Dialog]", Host.screen());

    var main = Object.FindObjectOfType<Main>();
    // Dialogs made directly on the game's foreground canvas with its dialog prefab, outside any
    // screen.
    var dialogs = new DialogFactory(main.canvasForeground, main.gameData.gamePrefabs.dialogPrefab);
    dialogs.createShortInfo("First");
    // Third opens only once the question is answered.
    dialogs.createQuestion("Second?").onComplete(_ => dialogs.createShortInfo("Third"));
    Engine.runFor(.5f);
    // A button that opens the next dialog: back closes that one, then the first.
    click("Yes");
    Assert.Contains("text: Third", Host.screen());
    // handleBack returns true when it closed a dialog; here it closes Third and leaves First.
    Assert.True(ModalDialog.handleBack());
    Engine.runFor(.5f);
    Assert.DoesNotContain("Third", Host.screen());
    Assert.Contains("text: First", Host.screen());
    click("Close");
    // With no dialog left, handleBack returns false.
    Assert.False(ModalDialog.handleBack());
  }

  [Fact]
  public void rateUsAfterALevelWaitsForTheConfiguredDelay() {
    start();
    var rateUs = Object.FindObjectOfType<Main>().rateUs;
    // Within 0.2 s, show(false) brings no question and show(true) does; after Rate, show(false)
    // again brings none.
    rateUs.show(false);
    Engine.runFor(.2f);
    Assert.DoesNotContain("Do you like the game?", Host.screen());
    rateUs.show(true);
    Engine.runFor(.2f);
    Assert.Contains("Do you like the game?", Host.screen());
    click("Rate");
    rateUs.show(false);
    Engine.runFor(.2f);
    Assert.DoesNotContain("Do you like the game?", Host.screen());
  }

  [Fact]
  public void promoCodesAreRefusedUnlessValidAndAValidWorldCodeUnlocksThatWorld() {
    start();
    // The second world's prefix, used both as the code's target and as the name clicked on world
    // select.
    var world = Object.FindObjectOfType<Main>().gameData.worlds[1].prefix;
    var settings = Assert.IsType<SettingsScreen>(click("Settings"));
    settings.redeemField.text = "NOPE";
    click("redeemCode");
    Assert.Contains("text: Invalid code", Host.screen());
    click("Close");
    // Registers WORLD2 as a valid code for that world.
    BatchUnlock.makeValid("WORLD2", world);
    settings.redeemField.text = "WORLD2";
    click("redeemCode");
    Assert.Contains("text: Code redeemed!", Host.screen());
    click("Close");
    click("close");
    click("start");
    // The redeemed world now leads to car select instead of its unlock screen.
    Assert.IsType<CarSelectScreenForwarder>(click(world));
  }

  [Fact]
  public void aDelayedSubsystemStartsOnceFromItsSourceOrElseTheCacheAndANoneFromTheMapperIsFinal() {
    Promise<string> fetched;
    var backing = Future<string>.async(out fetched);
    var mapped = new List<string>();
    var cache = "cached";
    var subsystem = DelayedInitSubsystem.a(backing, () => F.opt(cache), s => {
      mapped.Add(s);
      return s == "bad" ? F.none<int>() : F.some(s.Length);
    }, "test", Log.defaultLogger);
    // The first tryInit runs before the source completes, so the cached "cached" is mapped, giving
    // length 6. The second tryInit, after the source completes, maps nothing more.
    subsystem.tryInit();
    fetched.complete("fetched!");
    subsystem.tryInit();
    Assert.Equal(6, subsystem.future.value.get);
    Assert.Equal(new[] {"cached"}, mapped);

    cache = "bad";
    var failing = DelayedInitSubsystem.a(Future<string>.async(out fetched), () => F.opt(cache), s => {
      mapped.Add(s);
      return F.none<int>();
    }, "test", Log.defaultLogger);
    // The cache gives "bad" and the mapper gives None. The later tryInit after the source
    // completes does not map again, so the future never completes.
    failing.tryInit();
    fetched.complete("fetched");
    failing.tryInit();
    Assert.Equal(new[] {"cached", "bad"}, mapped);
    Assert.False(failing.future.isCompleted);
  }

  class SlowStep : MonoBehaviour {
    /// <summary>
    /// Sleeps 5 ms inside a physics step, then destroys itself, so the slow steps end once the
    /// component is gone.
    /// </summary>
    void FixedUpdate() { System.Threading.Thread.Sleep(5); Destroy(this); }
  }

  // The editor's bar shows each frame's slowest physics step, 100 pixels a millisecond, red from 2 ms.
  [Fact]
  public void theEditorsPerformanceBarShowsEachFramesSlowestPhysicsStep() {
    start();
    (Rect position, Color color) bar() => Engine.guiBoxes.Single();
    new GameObject("Slow step").AddComponent<SlowStep>();
    // 5 ms at 100 pixels a millisecond gives a bar at least 500 high.
    Assert.True(Engine.runUntil(() => bar().position.height >= 500, 1));
    var (p, color) = bar();
    // The bar sits at 10,10 with width 10 and is red, since 5 ms is past the 2 ms mark.
    Assert.Equal((10f, 10f, 10f, Color.red), (p.x, p.y, p.width, color));
    // Once the slow step is gone, later frames give a shorter bar.
    Assert.True(Engine.runUntil(() => bar().position.height < 500, 1));
  }
}
