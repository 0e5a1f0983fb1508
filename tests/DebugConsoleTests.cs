using System.Collections.Immutable;
using System.Linq;
using com.beltelor.GoogleAnalytics.Implementations;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Utilities;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("Engine")]
public class DebugConsoleTests {
  // Taps the centres of 2x2 regions (0 top left, 3 bottom right).
  static void tap(params int[] regions) {
    foreach (var r in regions) {
      Engine.tap(Screen.width * (r % 2 * 2 + 1) / 4f, Screen.height * (3 - r / 2 * 2) / 4f);
      Engine.step();
    }
  }

  static GameObject onScreen(string name) { return Engine.onScreen().FirstOrDefault(go => go.name == name); }

  [Fact]
  public void aWrongTapRestartsTheSequence() {
    Engine.reset();
    var invoked = 0;
    DConsole.registerDebugSequence(null, 2, 2, new[] {0, 1, 3}).subscribe(_ => invoked++);
    tap(0, 1, 2, 3, 0, 0, 1);
    Assert.Equal(0, invoked);
    tap(3);
    Assert.Equal(1, invoked);
    Assert.NotNull(onScreen("DConsole"));
  }

  static string press(string name) {
    Engine.click(onScreen(name));
    return onScreen(name).GetComponent<Text>().text;
  }

  [Fact]
  public void theSequenceOpensTheGamesConsoleWhoseEntriesShowTheirValuesAndRun() {
    Engine.reset();
    Promise<LORVARELConfig> config;
    new LORVARELGame(
      false, Future<LORVARELConfig>.async(out config), TLPIAB.EditorInitData.instance,
      GAClientNoOpImpl.instance, new Timing(_ => { }), ImmutableArray<string>.Empty
    );
    tap(0, 1, 3, 1, 0, 2, 3, 2, 3);
    Assert.Equal("App Version: editor", press("App Version"));
    press("adNetworkLogging=True");
    Assert.Equal("adNetworkLogging?: True", press("adNetworkLogging?"));
    PlayerPrefs.SetInt("kept", 1);
    for (var i = 0; i < 4; i++) press("Clear PlayerPrefs");
    Assert.True(PlayerPrefs.HasKey("kept"));
    Assert.Equal("Clear PlayerPrefs: PlayerPrefs erased", press("Clear PlayerPrefs"));
    Assert.False(PlayerPrefs.HasKey("kept"));
    Engine.click(onScreen("DConsole Close"));
    Engine.step();
    Assert.Null(onScreen("DConsole"));
  }
}
