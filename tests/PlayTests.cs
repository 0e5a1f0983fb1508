using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets;
using Assets.Code;
using Assets.Code.Firefighters;
using Assets.Code.Screens;
using Assets.Code.Utils;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Levels of the FKRs edition played from the level select click to the level finished screen.</summary>
[Collection("Engine")]
public class PlayTests {
  internal static void toLevel1() {
    StartTests.click("start");
    StartTests.click("hills");
    StartTests.click("Jeep");
    Assert.IsType<PlayScreen>(StartTests.click("level 1"));
  }

  static bool shows(string text) => Host.screen().Contains(text);

  static void set(object o, string field, object value) =>
    o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value);

  [Fact]
  public void aLostRunSavesNoProgressAndAWonOneUnlocksTheNextLevel() {
    StartTests.start();
    toLevel1();
    Host.hold("brake", 4);
    Assert.True(shows("Level failed") && shows("restart2") && !shows("next"), Host.screen());
    // The first level load starts the tlpgame config (its no-ads offer shows), ads wait for the second.
    Assert.True(shows("noAds") && !shows("Interstitial shown?"));
    Assert.Equal(0, PlayerPrefs.GetInt("completed|hills"));
    Assert.False(PlayerPrefs.HasKey("best-time|hills-1"));

    Assert.IsType<PlayScreen>(StartTests.click("restart2"));
    Host.hold("gas", 7);
    Assert.True(shows("Level complete!") && shows("Interstitial shown?"), Host.screen());
    StartTests.click("No");
    Assert.Equal(1, PlayerPrefs.GetInt("completed|hills"));
    Assert.InRange(PlayerPrefs.GetFloat("best-time|hills-1"), 2, 7);
    // The box opens to coins for the distance driven; a tap on them moves them into the wallet.
    Assert.True(Engine.runUntil(() => shows("doubleCoins"), 10), Host.screen());
    Engine.runFor(1);
    StartTests.click("boxOpenCoins");
    Assert.True(Engine.runUntil(() => shows("next"), 10), Host.screen());
    Assert.InRange(PlayerPrefs.GetInt("currency-total"), 1, 5);
    Assert.IsType<PlayScreen>(StartTests.click("next"));
    Assert.True(SceneManager.GetSceneByName("hills-2").isLoaded);
    // A finished level is not gone back to: back leads from its result to level select.
    Host.hold("brake", 4);
    StartTests.click("No");
    Assert.IsType<LevelSelectScreenForwarder>(StartTests.click("Back"));
  }

  [Fact]
  public void theThirdWinWinsALockedCarAndHomeGoesBackToCarSelect() {
    StartTests.start();
    PlayerPrefs.SetInt("finished-times", 2);
    toLevel1();
    Host.hold("gas", 7);
    var size = prizeSize();
    Assert.True(Engine.runUntil(() => shows("home"), 10), Host.screen());
    Assert.IsType<CarSelectScreenForwarder>(StartTests.click("home"));
    // One of the world's type's locked cars: the sold ones (the Buggy too) as the world model keeps them.
    Assert.Equal(1, new[] {"pickup", "monster", "buggy"}.Count(car => PlayerPrefs.GetInt("car-permanent|fkrs.car." + car) == 1));
    // The next car won shows at the same size.
    PlayerPrefs.SetInt("finished-times", 9);
    StartTests.click("Jeep");
    StartTests.click("level 1");
    Host.hold("gas", 7);
    StartTests.click("No");  // the interstitial, as ads are up from this second level load
    Assert.Equal(size, prizeSize());
  }

  /// <summary>The size of the won car in the prize box, once it shows.</summary>
  static Vector3 prizeSize() {
    GameObject car = null;
    Assert.True(Engine.runUntil(() => (car = Engine.onScreen().FirstOrDefault(go => go.name == "carButton")) != null, 10), Host.screen());
    return car.transform.localScale;
  }

  [Fact]
  public void theLevelsPartsWorkInAPlayedLevel() {
    StartTests.start();
    toLevel1();
    var ground = Object.FindObjectOfType<Ferr2DT_PathTerrain>().gameObject;
    Assert.Equal((int) SRLayers.Terrain, ground.layer);
    // The world's fires get its shared extinguish sound as the level loads.
    var sound = Object.FindObjectOfType<FirefightersOnLoad>().extinguishedSound;
    Assert.True(sound);
    Assert.Equal(new[] {sound}, Object.FindObjectsOfType<FirefighterFire>().Select(f => f.extinguishedSound));

    var ga = new AdsTests.RecordingGA();
    AnalyticsOnTrigger.analytics = ga;
    var gate = new GameObject("Gate", typeof(BoxCollider2D), typeof(AnalyticsOnTrigger));
    gate.transform.position = new Vector3(10, 1);
    gate.GetComponent<BoxCollider2D>().isTrigger = true;
    gate.GetComponent<AnalyticsOnTrigger>().action = "gate";

    var rival = Object.Instantiate((Car) Object.FindObjectOfType<WorldBinding>().carPhysics);
    var autoPlay = rival.gameObject.AddComponent<CarAutoPlay>();
    set(autoPlay, "car", rival);
    set(autoPlay, "finishLine", Object.FindObjectOfType<Level>().worldBindingLp.finishLine);
    var counter = new GameObject("Place").AddComponent<FinishPlaceCounter>();
    Engine.fillPlaceholders(counter.gameObject);

    var crate = new GameObject("Crate", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(DestroyOnCollision), typeof(MotorcycleCollision2DForce));
    crate.transform.position = new Vector3(-4, 3);
    crate.GetComponent<DestroyOnCollision>().explosionStrength = 30;
    crate.GetComponent<DestroyOnCollision>().explosionDistance = 4;
    var impacts = new List<float>();
    crate.GetComponent<MotorcycleCollision2DForce>().collisionForce.subscribe(impacts.Add);
    var barrel = new GameObject("Barrel", typeof(Rigidbody2D), typeof(CircleCollider2D));
    barrel.transform.position = new Vector3(-6, .5f);

    Engine.runFor(2.5f);
    // Mud flies from the wheels only while they touch the ground.
    var car = Object.FindObjectsOfType<Car>().Single(c => c != rival);
    bool muddy() => car.GetComponentsInChildren<ParticleSystem>(false).Any(p => p.name == "Mud" && p.emission.enabled);
    Assert.True(muddy());
    car.body.transform.position += new Vector3(0, 2);
    Engine.runFor(.1f);
    Assert.False(muddy());
    Assert.True(Engine.runUntil(muddy, 2));
    Assert.False(crate);
    Assert.True(impacts.Max() > 20);
    Assert.True(barrel.GetComponent<Rigidbody2D>().velocity.x < -1);
    Host.hold("gas", 7);
    Assert.Equal("2", counter.GetComponentsInChildren<Text>(true).Single().text);
    // One event per car through the gate: the cooldown drops its other wheel and body hits.
    Assert.Equal(2, ga.events.Count(e => e.category == "Custom trigger" && e.action == "gate"));

    var (half, fifth) = (TimeScaleMultiplier.a(.5f), TimeScaleMultiplier.a(.2f));
    Assert.Equal(.1f, Time.timeScale, 4);
    fifth.active = false;
    Assert.Equal(.5f, Time.timeScale, 4);
    half.active = false;
    Assert.Equal(1, Time.timeScale);
  }
}
