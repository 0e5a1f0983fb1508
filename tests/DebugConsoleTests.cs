using System.Linq;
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

  [Fact]
  public void entriesRegisteredOnShowRunWhenPressedAndShowWhatTheyReturn() {
    Engine.reset();
    var count = 0;
    DConsole.instance.onShow += dc => dc.registrarFor("Test").register("Count", () => ++count);
    DConsole.instance.show();
    Engine.click(onScreen("Count"));
    Engine.click(onScreen("Count"));
    Assert.Equal("Count: 2", onScreen("Count").GetComponent<Text>().text);
    Engine.click(onScreen("DConsole Close"));
    Engine.step();
    Assert.Null(onScreen("DConsole"));
  }
}
