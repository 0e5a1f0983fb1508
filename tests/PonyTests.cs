/*
 * End-to-end tests of the Pony edition. They cover the start, customising the pony's items and
 * colours, a level played with gas held down, and the rule that a full-game item comes with a
 * rewarded ad once ads are running. customise starts the game, optionally on a given preferences
 * file, and opens the customise screen. The level test watches the skeleton's animation and the
 * trail renderer's width as frames run.
 */
using System.Collections.Generic;
using System.Linq;
using Assets;
using Assets.Code;
using Assets.Code.Screens;
using Assets.Code.Screens.PlayUI;
using Example;
using OnePF;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The Pony edition, started and clicked through as a player would.</summary>
[Collection("Engine")]
public class PonyTests {
  static Assets.Code.Screens.Screen click(string name) => StartTests.click(name);

  /// <summary>
  /// Passing the current prefs file starts the game again on what the last run saved.
  /// </summary>
  static PonyCustomizeScreen customise(string prefs = null) {
    StartTests.start(flavor: GameFlavor.PONY, prefs: prefs);
    return Assert.IsType<PonyCustomizeScreen>(click("start"));
  }

  [Fact]
  public void ponyStartsAndPlayLeadsThroughTheCustomiseScreenToLevelSelect() {
    StartTests.start(flavor: GameFlavor.PONY);
    Assert.IsType<StartScreen>(Host.activeScreen);
    // The Loader scene must be gone once the start screen shows.
    Assert.False(SceneManager.GetSceneByName("Loader").isLoaded);
    Assert.IsType<PonyCustomizeScreen>(click("start"));
    Assert.IsType<WorldSelectScreen>(click("play"));
    Assert.IsType<LevelSelectScreenForwarder>(click("meadow"));
    Assert.Empty(Engine.errors);
    // A bought world leads on as a world click does.
    click("Back");
    click("clouds");
    OpenIAB.nextPurchaseSucceeds();
    click("buyOneItem");
    MenuTests.answerGate(true);
    Assert.True(Engine.runUntil(() => Host.activeScreen is LevelSelectScreenForwarder, 2), Host.screen());
  }

  [Fact]
  public void anItemChosenByTabAndColourIsKeptAndWornByThePonyInALevel() {
    // Kept so its dark and light values can be compared with the worn item's slot later.
    var sky = customise().colors[2];
    click("hair");
    click("sky");
    // plaukai_3 is marked as full game only, so plaukai_2 is chosen.
    Assert.Contains("plaukai_1, plaukai_2, plaukai_3 (full game)", Host.screen());
    click("plaukai_2");
    Assert.Contains("plaukai_1, plaukai_2 (worn)", Host.screen());

    // Starting again on the same prefs file shows that the choice was saved.
    customise(PlayerPrefs.file);
    click("play");
    click("meadow");
    click("1");
    Assert.True(Engine.runUntil(() => Object.FindObjectOfType<Car>() != null, 10), string.Join("\n", Engine.errors));
    // The pony's single active skeleton, its slots keyed by name.
    var slots = Object.FindObjectOfType<Car>().GetComponentsInChildren<SkeletonAnimation>(false).Single().Skeleton.Slots.ToDictionary(s => s.Data.Name);
    // Only the worn hair item has an attachment, and it carries the chosen colour.
    Assert.Null(slots["plaukai_1"].Attachment);
    Assert.NotNull(slots["plaukai_2"].Attachment);
    Assert.Equal((sky.colorDark, sky.colorLight), (slots["plaukai_2"].dark, slots["plaukai_2"].light));
  }

  [Fact]
  public void thePonyStandsRunsAndLeapsOffAHillToTheFinishAndHomeLeadsToWorldSelect() {
    StartTests.start(flavor: GameFlavor.PONY);
    click("start");
    click("play");
    click("meadow");
    Assert.IsType<PlayScreen>(click("1"));
    var pony = Object.FindObjectOfType<Car>();
    var (animation, trail) = (pony.GetComponentsInChildren<SkeletonAnimation>(true).Single(), pony.GetComponentsInChildren<TrailRenderer>(true).Single());
    Engine.runFor(1);
    Assert.Equal("idle", animation.AnimationName);
    // At rest the trail is thin.
    Assert.InRange(trail.startWidth, .1f, .12f);
    // A paused frame (no time passes) leaves the trail as it was.
    Time.timeScale = 0;
    Engine.runFor(.1f);
    Time.timeScale = 1;
    Assert.InRange(trail.startWidth, .1f, .12f);
    // Gas held to the end: the run speeds up and the trail widens with the speed.
    Engine.onScreen().Single(go => go.name == "gas").GetComponent<PedalButton>().OnPointerDown(null);
    var seen = new List<string> {"idle"};
    Assert.True(Engine.runUntil(() => {
      // Records an animation only when it differs from the last one kept, so many frames of one
      // animation count once.
      if (seen.Last() != animation.AnimationName) seen.Add(animation.AnimationName);
      return Host.screen().Contains("home");
    }, 10), Host.screen());
    // Run, jump off the hill, then run again to the finish.
    Assert.Equal(new[] {"idle", "run", "jump", "run"}, seen);
    // At speed the animation plays 2 to 5 times faster, and the trail is between .4 and .5 wide.
    Assert.InRange(animation.timeScale, 2, 5);
    Assert.InRange(trail.startWidth, .4f, .5f);
    Assert.Contains("Level complete!", Host.screen());

    Assert.IsType<PlayScreen>(click("next"));
    // The second level is played by holding gas for 7 seconds before No is clicked and home is
    // taken.
    Host.hold("gas", 7);
    click("No");
    Assert.IsType<WorldSelectScreen>(click("home"));
    // Both meadow levels played are saved as completed.
    Assert.Equal(2, PlayerPrefs.GetInt("completed|meadow"));
    Assert.Empty(Engine.errors);
  }

  [Fact]
  public void aFreeItemOffersTheFullGameUntilAdsAreUpThenComesWithARewardedAdAndStaysUnlocked() {
    customise();
    click("eyes");
    // Before ads are running, a full-game item opens the parental gate.
    Assert.IsType<ParentalGateScreen>(click("akis_3"));
    click("Back");
    click("play");
    click("meadow");
    click("1");
    click("Back");
    click("1"); // the second level load starts the ads
    Engine.runFor(1);
    click("Back");
    click("Back");
    click("clouds");
    Assert.DoesNotContain("watchAd", Host.screen()); // nothing rewards a watched ad here
    click("Back");
    Assert.IsType<PonyCustomizeScreen>(click("Back"));
    click("akis_3");
    // Yes takes the rewarded ad, after which akis_3 is worn.
    click("Yes");
    Assert.Contains("akis_3 (worn)", Host.screen());
    click("akis_1");
    // Switching back to akis_1 lists akis_3 with no full-game marker, so it stays unlocked.
    Assert.Contains("akis_1 (worn), akis_2, akis_3, play", Host.screen());
  }
}
