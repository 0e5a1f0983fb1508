/*
 * End-to-end tests of the FKRs edition's menus and purchases. Each test starts the game through
 * StartTests.start and then clicks named objects. answerGate passes or fails the parental gate by
 * reading its multiplication question from the screen dump, and entries are recognised as locked
 * by a "(locked)" suffix on their text. A purchase succeeds only after
 * OpenIAB.nextPurchaseSucceeds; otherwise it fails.
 */
using System.Linq;
using Assets;
using Assets.Code;
using Assets.Code.Screens;
using Assets.Code.Screens.Unlock;
using Example;
using OnePF;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Screen = Assets.Code.Screens.Screen;

/// <summary>The menus and purchases of the FKRs edition, clicked through as a player would.</summary>
[Collection("Engine")]
public class MenuTests {
  static Screen click(string name) => StartTests.click(name);

  internal static void answerGate(bool right) {
    // Takes the questionText line of the screen dump and splits the part after the colon at x and
    // =, giving the two factors.
    var q = Host.screen().Split('\n').First(l => l.Contains("questionText:")).Split(':')[1].Split('x', '=');
    var answer = int.Parse(q[0]) * int.Parse(q[1]);
    // Any numeric text on screen other than the answer serves as the wrong choice.
    var wrong = Engine.onScreen().Select(go => go.GetComponent<Text>()?.text).First(t => int.TryParse(t, out var n) && n != answer);
    click(right ? answer.ToString() : wrong);
  }

  static string firstLocked() =>
    Engine.onScreen().Select(go => go.GetComponent<Text>()?.text).First(t => t?.EndsWith("(locked)") == true);

  static bool locked(string name) =>
    Engine.onScreen().Single(go => go.name == name).GetComponent<Text>().text.EndsWith("(locked)");

  [Fact]
  public void settingsTogglesAreSavedAndCloseGoesBackOnce() {
    StartTests.start();
    Assert.IsType<SettingsScreen>(click("Settings"));
    // Music is checked on the background audio source itself, so the toggle's effect is seen and
    // not only its saved value.
    var music = Object.FindObjectOfType<Main>().backgroundAudio;
    Assert.True(music.isPlaying);
    try {
      click("sound");
      click("music");
      click("tilt");
      // After one click each, sound and music are saved as 0 and tilt as 1.
      Assert.Equal(new[] {0, 0, 1}, new[] {"sounds-enabled", "music-enabled", "accelerometer-controls"}.Select(k => PlayerPrefs.GetInt(k)));
      Assert.False(music.isPlaying);
      // Choosing touch turns tilt back off, as the screen text shows.
      click("touch");
      Assert.Contains("sound (off), music (off), tilt (off), touch (on)", Host.screen());
    } finally {
      // The toggles are put back in finally, whether or not the assertions above pass.
      Settings.soundsEnabled.value = Settings.musicEnabled.value = true;
      Settings.accelerometerControls.value = false;
    }
    // close returns to the start screen, and Back from the next screen goes straight to start, so
    // settings is not left in the history.
    Assert.IsType<StartScreen>(click("close"));
    click("start");
    Assert.IsType<StartScreen>(click("Back"));
  }

  [Fact]
  public void anUnlockedWorldAndCarLeadOnAndLockedOnesOpenTheirUnlockScreens() {
    StartTests.start();
    click("start");
    Assert.IsType<WorldUnlockScreen>(click(StartTests.lockedWorld()));
    click("Back");
    // hills is not locked, so it opens car select.
    Assert.IsType<CarSelectScreenForwarder>(click("hills"));
    Assert.IsType<CarUnlockScreen>(click(firstLocked()));
    Assert.Contains("itemPrice: 0.99 EUR", Host.screen());
    click("Back");
    Assert.IsType<LevelSelectScreenForwarder>(click("Jeep"));
  }

  [Fact]
  public void aLockedLevelCannotBePlayedAndAnUnlockedOneLoadsItsScene() {
    StartTests.start();
    click("start");
    click("hills");
    click("Jeep");
    // Clicking a locked level keeps level select on screen.
    Assert.IsType<LevelSelectScreenForwarder>(click("level 2"));
    click("level 1");
    // Only the clicked level's scene is loaded.
    Assert.True(SceneManager.GetSceneByName("hills-1").isLoaded);
    Assert.False(SceneManager.GetSceneByName("hills-2").isLoaded);
  }

  [Fact]
  public void theGateRefusesAWrongAnswerAndAnUnpaidPurchaseFailsButAPaidOneUnlocks() {
    StartTests.start();
    click("start");
    var world = StartTests.lockedWorld();
    click(world);
    Assert.IsType<ParentalGateScreen>(click("buyOneItem"));
    // A wrong answer shows an error and buys nothing.
    answerGate(false);
    Assert.Contains("text: Wrong answer", Host.screen());
    click("Close");
    click("buyOneItem");
    answerGate(true);
    Engine.runFor(1);
    // No purchase was set to succeed, so it fails; the message adds the engine errors to help
    // diagnose a failure.
    Assert.True(Host.screen().Contains("Purchase failed"), Host.screen() + string.Join("\n", Engine.errors));
    Assert.IsType<WorldUnlockScreen>(click("Close"));
    // Only the next purchase succeeds, so this is set right before buying.
    OpenIAB.nextPurchaseSucceeds();
    click("buyOneItem");
    answerGate(true);
    Engine.runFor(1);
    Assert.IsType<CarSelectScreenForwarder>(Host.activeScreen);
    click("Back");
    // Back on world select, the bought world has lost its "(locked)" suffix.
    Assert.False(locked(world));
  }

  [Fact]
  public void theFullGameUnlocksEveryWorldAndCar() {
    StartTests.start();
    click("start");
    OpenIAB.nextPurchaseSucceeds();
    click("buyAll");
    answerGate(true);
    Engine.runFor(1);
    Assert.IsType<WorldSelectScreen>(Host.activeScreen);
    // No text on world select ends with "(locked)", and the same then holds for the cars under
    // hills.
    Assert.Null(Engine.onScreen().FirstOrDefault(go => go.GetComponent<Text>()?.text.EndsWith("(locked)") == true));
    click("hills");
    Assert.Null(Engine.onScreen().FirstOrDefault(go => go.GetComponent<Text>()?.text.EndsWith("(locked)") == true));
  }
}
