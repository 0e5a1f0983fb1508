using System.IO;
using System.Linq;
using Assets;
using Assets.Code.Screens;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using Example;
using UnityEngine;
using Xunit;

/// <summary>The FKRs edition started on the device platforms, as `--platform android|ios` starts it.</summary>
[Collection("Engine")]
public class PlatformTests : System.IDisposable {
  public void Dispose() {
    Application.platform = RuntimePlatform.LinuxEditor;
    Application.isEditor = true;
    // The game registers its console entries on the one console; the device ones read other values.
    DConsole.instance.onShow = new DConsole.OnShow();
  }

  static void start(RuntimePlatform platform) {
    Host.setup(GameFlavor.PRODUCTION, platform, Path.Combine(Path.GetTempPath(), System.Guid.NewGuid() + ".json"));
    DConsole.instance.onShow = new DConsole.OnShow();
    Host.start();
    Assert.True(Engine.runUntil(() => !Host.loading && Host.activeScreen != null, 60),
      "the start screen did not show: " + string.Join("\n", Engine.errors));
  }

  static bool onScreen(string name) => Engine.onScreen().Any(go => go.name.Replace("(Clone)", "") == name);

  [Fact]
  public void androidStartsOnTheDeviceStandIn() {
    start(RuntimePlatform.Android);
    Engine.runFor(1);
    Assert.IsType<StartScreen>(Host.activeScreen);
    Assert.Equal(new[] {"[ERROR] Null or empty android public key!"}, Engine.errors);
    // The debug console's Android entries ask the device; it knows no country and no referrer.
    foreach (var r in new[] {0, 1, 3, 1, 0, 2, 3, 2, 3}) {
      Engine.tap(UnityEngine.Screen.width * (r % 2 * 2 + 1) / 4f, UnityEngine.Screen.height * (3 - r / 2 * 2) / 4f);
      Engine.step();
    }
    var entries = new[] {"SIM Country code", "Network Country code", "Phone Country code",
      "Last Known Location Country Code", "Install Referrer", "Install GAReferrer"};
    Assert.Equal(new[] {
      "SIM Country code: None", "Network Country code: None", "Phone Country code: None",
      "Last Known Location Country Code: Future.Completed(Right(None))", "Install Referrer: None",
      "Install GAReferrer: None"
    }, entries.Select(name => {
      var entry = Engine.onScreen().First(go => go.name == name);
      Engine.click(entry);
      return entry.GetComponent<UnityEngine.UI.Text>().text;
    }));
    Assert.Single(Engine.errors);
  }

  [Fact]
  public void fromTheSecondLevelLoadTheConfiguredNetworksShowABannerOnCarSelectAndARewardedVideo() {
    start(RuntimePlatform.Android);
    foreach (var name in new[] {"start", "hills", "Jeep"}) StartTests.click(name);
    for (var n = 1; n <= 2; n++) {
      foreach (var name in new[] {"level 1", "Back", "Back"}) StartTests.click(name);
      // Ads start at the second level load, as the game config says.
      Assert.Equal(n == 2, Engine.runUntil(() => Host.screen().Contains("[Ad] revmob: Banner"), 1));
      StartTests.click("Jeep");
    }
    StartTests.click("Back");
    StartTests.click("Back");
    Assert.DoesNotContain("[Ad]", Host.screen());
    // Billing is off on Android (no store key): nothing to buy, no no-ads button; the rewarded video unlocks.
    StartTests.click(StartTests.lockedWorld());
    Assert.False(onScreen("buyOneItem") || onScreen("noAds"));
    Assert.True(Host.click("watchAd"));
    Assert.Contains("[Ad] revmob: Rewarded", Host.screen());
    Assert.True(Engine.runUntil(() => Host.activeScreen is CarSelectScreenForwarder, 3));
    Assert.Single(Engine.errors);
  }

  [Fact]
  public void iosShowsRestorePurchasesInSettingsAndRestores() {
    start(RuntimePlatform.IPhonePlayer);
    Assert.True(Host.click("Settings"));
    Engine.runFor(.5f);
    Assert.IsType<SettingsScreen>(Host.activeScreen);
    Assert.True(onScreen("restorePurchases") && !onScreen("redeemCode"), Host.screen());
    Assert.True(Host.click("restorePurchases"));
    Engine.runFor(1);
    Assert.IsType<SettingsScreen>(Host.activeScreen);
    Assert.Empty(Engine.errors);
  }
}
