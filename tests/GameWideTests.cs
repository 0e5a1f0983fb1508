/*
 * Tests for the game-wide sound and UI-input switches of LORVARELGame. Each switch is fed by a
 * Subject that the test pushes into, and the result is checked by running the engine's frame loop.
 * setup gives every test a fresh production host with its own temporary preferences file.
 */
using System;
using System.IO;
using System.Linq;
using Assets;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using Example;
using UnityEngine;
using Xunit;

// The game-wide calls of LORVARELGame, with the engine set up as the example sets it up.
[Collection("Engine")]
public class GameWideTests {
  static void setup() {
    // A new Guid names the preferences file, so no test sees values saved by another.
    Host.setup(GameFlavor.PRODUCTION, RuntimePlatform.LinuxEditor, Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json"));
  }

  [Fact]
  public void disablingGameSoundFadesToSilenceAndBackToTheVolumeBefore() {
    setup();
    // The volume set before disabling is the one the fade must return to.
    AudioListener.volume = 0.8f;
    var disabled = new Subject<bool>();
    com.beltelor.LORVARELGame.LORVARELGame.disableGameSound(disabled);
    disabled.push(true);
    // The fade spans frames, so the engine runs for up to 2 seconds until the volume reaches 0.
    Assert.True(Engine.runUntil(() => AudioListener.volume == 0, 2));
    disabled.push(false);
    Assert.True(Engine.runUntil(() => AudioListener.volume == 0.8f, 2));
  }

  [Fact]
  public void disablingUIInputShowsTheOverlayWithItsSpinnerWhenAskedAndNoneHidesIt() {
    setup();
    var disabled = new Subject<Option<BlockUI>>();
    com.beltelor.LORVARELGame.LORVARELGame.disableUIInput(disabled);
    // Only the overlay clone and its spinner matter here; every other object on screen is filtered
    // out.
    string[] shown() => Engine.onScreen().Select(go => go.name)
      .Where(n => n == "LORVARELGame BlockUI(Clone)" || n == "spinner").ToArray();
    Assert.Empty(shown());
    disabled.push(F.some(new BlockUI(true)));
    Assert.Equal(new[] {"LORVARELGame BlockUI(Clone)", "spinner"}, shown());
    // A BlockUI built with false keeps the overlay but drops the spinner.
    disabled.push(F.some(new BlockUI(false)));
    Assert.Equal(new[] {"LORVARELGame BlockUI(Clone)"}, shown());
    // None removes the overlay entirely, not only its spinner.
    disabled.push(F.none<BlockUI>());
    Assert.Empty(shown());
  }
}
