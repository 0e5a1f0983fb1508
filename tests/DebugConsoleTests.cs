/*
 * Runs the whole game through Host in production flavor with a temporary prefs file. It taps the
 * corner sequence that opens the debug console, then clicks console entries by GameObject name and
 * reads the label each shows after running. It also checks that Clear PlayerPrefs erases only on a
 * repeated press and that Close removes the console.
 */
using System;
using System.IO;
using System.Linq;
using Assets;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("Engine")]
public class DebugConsoleTests {
  // Taps the centres of 2x2 regions (0 top left, 3 bottom right).
  static void tap(params int[] regions) {
    foreach (var r in regions) {
      // The x is a quarter or three quarters of the width (r % 2 picks the column). The y uses
      // Unity's upward axis, so r = 0 gives 3/4 height (top) and r = 3 gives (3/4 width, 1/4
      // height).
      Engine.tap(Screen.width * (r % 2 * 2 + 1) / 4f, Screen.height * (3 - r / 2 * 2) / 4f);
      Engine.step();
    }
  }

  static GameObject onScreen(string name) { return Engine.onScreen().FirstOrDefault(go => go.name == name); }

  static string press(string name) {
    Engine.click(onScreen(name));
    return onScreen(name).GetComponent<Text>().text;
  }

  [Fact]
  public void theSequenceOpensTheGamesConsoleWhoseEntriesShowTheirValuesAndRun() {
    Host.setup(GameFlavor.PRODUCTION, RuntimePlatform.LinuxEditor, Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json"));
    Host.start();
    Assert.True(Engine.runUntil(() => !Host.loading && Host.activeScreen != null, 60));
    tap(0, 1, 3, 1, 0, 2, 3, 2, 3);
    Assert.Equal("App Version: editor", press("App Version"));
    Assert.Equal("Add coins: 2500", press("Add coins"));
    press("adNetworkLogging=True");
    Assert.Equal("adNetworkLogging?: True", press("adNetworkLogging?"));
    PlayerPrefs.SetInt("kept", 1);
    // Four presses leave PlayerPrefs intact; the fifth one erases them.
    for (var i = 0; i < 4; i++) press("Clear PlayerPrefs");
    Assert.True(PlayerPrefs.HasKey("kept"));
    Assert.Equal("Clear PlayerPrefs: PlayerPrefs erased", press("Clear PlayerPrefs"));
    Assert.False(PlayerPrefs.HasKey("kept"));
    Engine.click(onScreen("DConsole Close"));
    Engine.step();
    Assert.Null(onScreen("DConsole"));
  }
}
