/*
 * Tests that start the ad stack on a simulated Android device and check which networks start,
 * which ads show, and when buying noads stops them. Each test gets a fresh PlayerPrefs file and a
 * reset Engine, and uses short fake ad SDK timings; Dispose puts back the editor platform and the
 * old prefs file. config() loads the stock tlpgame-27.json, sets the first interstitial delay to
 * zero, applies each test's tweaks and parses the result again. start() then builds the billing
 * and ad objects from that config, and await() advances the engine until a future completes. The
 * "Engine" collection keeps these tests from running in parallel with others that share the same
 * static engine, prefs and platform state.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using AdSdk;
using Assets.Code.Init;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Factories;
using com.beltelor.GoogleAnalytics;
using com.beltelor.GoogleAnalytics.Implementations;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Formats.MiniJSON;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Threads;
using com.beltelor.LORVARELLib.Utilities;
using OnePF;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Xunit;

// Ads started as InitializationController starts them on a device: from the parsed tlpgame config, on Android.
[Collection("Engine")]
public class AdsTests : IDisposable {
  /// <summary>
  /// Only GAEvent hits are kept; app views, items and timings are dropped, so assertions on
  /// ga.events see events alone.
  /// </summary>
  internal class RecordingGA : IGAClient {
    public readonly List<GAEvent> events = new List<GAEvent>();
    public void Event(GAEvent e) { events.Add(e); }
    public void AppView(GAAppView v) { }
    public void Item(GAItem i) { }
    public void Timing(GATiming t) { }
  }

  readonly string oldPrefs = PlayerPrefs.file;
  /// <summary>
  /// A new GUID file for each test instance, so a saved noads purchase or age answer cannot carry
  /// over into another test.
  /// </summary>
  readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
  readonly RecordingGA ga = new RecordingGA();
  /// <summary>
  /// Set by start(); the purchase test reaches billing through it.
  /// </summary>
  ITLPIAB iab;

  public AdsTests() {
    PlayerPrefs.file = prefs;
    Engine.reset();
    Application.platform = RuntimePlatform.Android;
    Application.isEditor = false;
    // These settings stay well under the waits used below, such as runFor(0.2f) and the 3-second
    // limit in await().
    AdSdkSession.loadSeconds = 0.05f;
    AdSdkSession.showSeconds = 0.1f;
    AdSdkSession.fill = true;
    // Without a prefab, the age question network does not start; only the age question test
    // supplies one.
    AgeQuestionAdNet.prefab = F.none<AgeQuestionBinding>();
  }

  public void Dispose() {
    Application.platform = RuntimePlatform.LinuxEditor;
    Application.isEditor = true;
    PlayerPrefs.file = oldPrefs;
    File.Delete(prefs);
  }

  static LORVARELConfig config(Action<Dictionary<string, object>> tweakAds = null, string offerwall = null) {
    var dir = AppContext.BaseDirectory;
    while (!File.Exists(Path.Combine(dir, "stubs/services/config/tlpgame-27.json"))) dir = Path.GetDirectoryName(dir);
    var root = (Dictionary<string, object>) Json.Deserialize(File.ReadAllText(Path.Combine(dir, "stubs/services/config/tlpgame-27.json")));
    var tlpgame = (Dictionary<string, object>) root["tlpgame"];
    var ads = (Dictionary<string, object>) tlpgame["ads"];
    ((Dictionary<string, object>) ads["interstitials"])["first-interstitial-delay"] = 0;
    tweakAds?.Invoke(ads);
    // Replaces the offerwall list with this single entry of weight 1, so it is the only one that
    // can be picked.
    if (offerwall != null) ((Dictionary<string, object>) tlpgame["offerwalls"])["enabled"] =
      new List<object> {new Dictionary<string, object> {{"name", offerwall}, {"weight", 1}}};
    // Serializing and parsing again sends the tweaked dictionary through the same parser as a real
    // config; rightValue.get assumes that the parse succeeded.
    return new LORVARELConfig(Config.parseJson(Json.Serialize(root)).rightValue.get, F.none<com.beltelor.LORVARELGame.Data.GeocodeResult>(), "noads");
  }

  /// <summary>
  /// Arguments come in name and count pairs: emitter("admob", 2, "vungle", 1) gives start-index 0
  /// and networks [{admob, 2}, {vungle, 1}]. An odd argument count makes namesAndCounts[i + 1]
  /// throw IndexOutOfRangeException.
  /// </summary>
  static Dictionary<string, object> emitter(params object[] namesAndCounts) {
    var networks = new List<object>();
    for (var i = 0; i < namesAndCounts.Length; i += 2)
      networks.Add(new Dictionary<string, object> {{"name", namesAndCounts[i]}, {"count", namesAndCounts[i + 1]}});
    return new Dictionary<string, object> {{"start-index", 0}, {"networks", networks}};
  }

  LORVARELAds start(LORVARELConfig cfg) {
    OnMainThread.init();
    iab = TLPIAB.create(ga, TLPIAB.EditorInitData.instance, ImmutableArray.Create("noads"));
    // editorImpl is null, so the device path is used rather than the editor's dialog ads, which
    // the editor test passes in.
    return LORVARELAdsInitializer.initialize(cfg, ga, iab, timing: new Timing(_ => { }), editorImpl: null);
  }

  /// <summary>
  /// Fails the test if the future has not completed within 3 engine seconds, otherwise returns its
  /// value.
  /// </summary>
  static A await<A>(Future<A> f) {
    Assert.True(Engine.runUntil(() => f.isCompleted, 3));
    return f.value.get;
  }

  [Fact]
  public void networksStartAsTheConfigSaysForcedOnesAlwaysAndNoneAtAllWhenAdsAreNever() {
    // RevMob and OGury start from the config's own lists, AdMob only because it is forced, and
    // Vungle not at all.
    var ads = start(config(a => a["force-init-networks"] = new List<object> {"admob"}));
    Assert.True(ads.networkInitialized(AdNetwork.RevMob));
    Assert.True(ads.networkInitialized(AdNetwork.OGury));
    Assert.True(ads.networkInitialized(AdNetwork.AdMob));
    Assert.False(ads.networkInitialized(AdNetwork.Vungle));
    Assert.False(ads.suicided);

    // Resetting between the two starts keeps objects from the first ad stack out of the second.
    Engine.reset();
    var never = start(config(a => {
      a["force-init-networks"] = new List<object> {"admob"};
      a["enabled-when"] = new Dictionary<string, object> {{"value", "never"}};
    }));
    // With ads set to never, the forced network still starts, but the stack suicides and offers no
    // rewarded ad.
    Assert.True(never.networkInitialized(AdNetwork.AdMob));
    Assert.False(never.networkInitialized(AdNetwork.RevMob));
    Assert.True(never.suicided);
    Assert.True(never.showIncentivized().isEmpty);
  }

  [Fact]
  public void interstitialBannerRewardedAndOfferwallShowUntilNoAdsIsBought() {
    var ads = start(config(offerwall: "test-network"));
    Assert.True(Engine.runUntil(() => ads.incentivizedAdAvailable.value, 3));
    // A further 0.2 s, well past loadSeconds, gives the interstitial time to load as well as the
    // rewarded ad.
    Engine.runFor(0.2f);
    // As loaded here, the stock config's interstitial carousel shows RevMob first.
    Assert.Equal(AdNetwork.RevMob, await(ads.showInterstitial()).get);
    Assert.True(Engine.runUntil(() => ads.showBanner(), 3));
    Assert.True(await(ads.showIncentivized().get));

    var ow = await(ads.offerwall).get.fns.leftValue.get;
    Assert.True(Engine.runUntil(() => ow.isReady.value, 3));
    ow.show();
    // The GA action is built from the network's enum name, so offerwall "test-network" reports
    // "show-TestNetwork".
    Assert.Contains(ga.events, e => e.category == "offerwall" && e.action == "show-TestNetwork");

    OpenIAB.nextPurchaseSucceeds();
    // Buying noads succeeds because of the line above; the ad stack then suicides, banners and
    // interstitials stop, and after 0.3 s the offerwall is no longer ready. Rewarded ads stay
    // available.
    Assert.True(await(await(iab.billingSupported).get.purchaseProduct("noads").purchased()).isDefined);
    Assert.True(ads.suicided);
    Assert.False(ads.showBanner());
    Assert.True(await(ads.showInterstitial()).isEmpty);
    Engine.runFor(0.3f);
    Assert.False(ow.isReady.value);
    Assert.True(ads.incentivizedAdAvailable.value);
  }

  [Fact]
  public void everyListedNetworkStartsOnAndroidThroughItsStandIn() {
    // The flag is static, so the finally block turns it off again to keep it from leaking into
    // other tests.
    AdNetworkProvider.enableAllAdNetworks.value = true;
    try {
      var ads = start(config());
      // AgeQuestion is skipped because the constructor leaves it without a prefab.
      foreach (var f in AdNetworkProvider.factories.Where(f => f.adNetwork != AdNetwork.AgeQuestion))
        Assert.True(ads.networkInitialized(f.adNetwork), f.adNetwork.ToString());

      Engine.reset();
      // On iPhone the same config does not start TestNetwork.
      Application.platform = RuntimePlatform.IPhonePlayer;
      Assert.False(start(config()).networkInitialized(AdNetwork.TestNetwork));
    } finally { AdNetworkProvider.enableAllAdNetworks.value = false; }
  }

  [Fact]
  public void theAgeQuestionAsksUntilAnsweredAndReportsTheAnswer() {
    // The texts and the option are parented under the root, so they come along whenever the prefab
    // is instantiated; the option gets its own Text so that onScreen can find it by label.
    AgeQuestionAdNet.prefab = F.some(Engine.prefab(() => {
      var go = new GameObject("AgeQuestion");
      var b = go.AddComponent<AgeQuestionBinding>();
      b.question = new GameObject("Question").AddComponent<Text>();
      b.disclaimer = new GameObject("Disclaimer").AddComponent<Text>();
      b.option = new GameObject("Option").AddComponent<UIClickForwarder>();
      b.option.gameObject.AddComponent<Text>();
      foreach (var c in new Component[] {b.question, b.disclaimer, b.option}) c.transform.SetParent(go.transform, true);
      return b;
    }));
    // Returns the first object on screen whose Text matches exactly, or null.
    Fn<string, GameObject> onScreen = text => Engine.onScreen().FirstOrDefault(go => go.GetComponent<Text>()?.text == text);

    Assert.True(start(config()).networkInitialized(AdNetwork.AgeQuestion));
    Engine.addScene("Level", () => { });
    // Loading a scene is what brings up the question here; one step lets it appear.
    SceneManager.LoadScene("Level");
    Engine.step();
    Assert.NotNull(onScreen("How old are you?"));
    // "Not now" closes the question without sending any GA event, so a later start asks again.
    Engine.click(onScreen("Not now"));
    Engine.step();
    Assert.Null(onScreen("How old are you?"));
    Assert.Empty(ga.events);

    start(config());
    Engine.step();
    // Answering sends the age-question answer event with label "13-plus".
    Engine.click(onScreen("13 or older"));
    Engine.step();
    Assert.Null(onScreen("How old are you?"));
    Assert.Contains(ga.events, e => e.category == "age-question" && e.action == "answer" && e.label == "13-plus");

    // Once answered, a later start in the same prefs file no longer asks.
    start(config());
    Engine.step();
    Assert.Null(onScreen("How old are you?"));
  }

  [Fact]
  public void inTheEditorTheFakeAdsAskThroughDialogs() {
    Application.isEditor = true;
    var dialogPrefab = Engine.prefab(() => {
      var go = new GameObject("Dialog", typeof(RectTransform));
      Engine.fillPlaceholders(go);
      return go.AddComponent<DialogBinding>();
    });
    // Placeholders are filled on the prefab root again after Engine.prefab has built it.
    Engine.fillPlaceholders(dialogPrefab.gameObject);
    var canvas = (RectTransform) new GameObject("Canvas", typeof(RectTransform)).transform;
    var ads = LORVARELAdsInitializer.initialize(
      config(), ga, FakeTLPIAB.instance, new Timing(_ => { }),
      editorImpl: Application.isEditor ? new GameEditorLORVARELAds(new DialogFactory(canvas, dialogPrefab)) : null
    );
    // Waits 0.5 s for the dialog, finds the one active DialogBinding (Single fails on zero or
    // several), and clicks button1 when its label matches, otherwise button2.
    Act<string> answer = text => {
      Engine.runFor(0.5f);
      var dialog = Object.FindObjectsOfType<DialogBinding>().Single(d => d.gameObject.activeInHierarchy);
      Engine.click((dialog.button1Text.text == text ? dialog.button1 : dialog.button2).gameObject);
    };
    var interstitial = ads.showInterstitial();
    // "Yes" shows the fake interstitial, reported as TestNetwork; "No" to the rewarded ad gives no
    // reward, and banners never show in this mode.
    answer("Yes");
    Assert.Equal(AdNetwork.TestNetwork, await(interstitial).get);
    var rewarded = ads.showIncentivized().get;
    answer("No");
    Assert.False(await(rewarded));
    Assert.False(ads.showBanner());
  }

  [Fact]
  public void rules_interstitialsFollowTheCarouselSkipAnEmptyNetworkAndKeepTheirCooldown() {
    var ads = start(config(a => {
      var i = (Dictionary<string, object>) a["interstitials"];
      // Admob with count 2 and vungle with count 1, and no cooldown: four shows give AdMob, AdMob,
      // Vungle and then AdMob again as the carousel wraps.
      i["services"] = emitter("admob", 2, "vungle", 1);
      i["cooldown-between-interstitials"] = 0;
    }));
    var shown = new List<AdNetwork>();
    for (var n = 0; n < 4; n++) {
      // Waiting before each show leaves time for the next network's ad to load.
      Engine.runFor(0.3f);
      shown.Add(await(ads.showInterstitial()).get);
    }
    Assert.Equal(new[] {AdNetwork.AdMob, AdNetwork.AdMob, AdNetwork.Vungle, AdNetwork.AdMob}, shown);

    Engine.reset();
    // Fill is off during the first 0.2 s of loads and then back on. The show skips AdMob for
    // OGury, and the second show gets nothing because this config keeps its stock cooldown.
    AdSdkSession.fill = false;
    ads = start(config(a => ((Dictionary<string, object>) a["interstitials"])["services"] = emitter("admob", 1, "ogury", 1)));
    Engine.runFor(0.2f);
    AdSdkSession.fill = true;
    Assert.Equal(AdNetwork.OGury, await(ads.showInterstitial()).get);
    Assert.True(await(ads.showInterstitial()).isEmpty);
  }

  [Fact]
  public void rules_aRewardedAdClosedEarlyGivesNoReward() {
    var ads = start(config(a => ((Dictionary<string, object>) a["incentivized"])["services"] = emitter("vungle", 1)));
    Assert.True(Engine.runUntil(() => ads.incentivizedAdAvailable.value, 3));
    var watched = ads.showIncentivized().get;
    // Closing the ad before it finishes (false) must resolve the rewarded future to false.
    AdSdkSession.closeShowing(false);
    Assert.False(await(watched));
  }
}
