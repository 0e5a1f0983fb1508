using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using Assets;
using Assets.Code;
using Assets.Code.Currency;
using Assets.Code.GameType;
using Assets.Code.Init;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.Coins;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Forwarded;
using Assets.Code.Screens.Lottery;
using Assets.Code.Screens.Unlock;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Components;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Screen = Assets.Code.Screens.Screen;

namespace Example {
  /// <summary>
  /// What Unity does for the game: the build's edition and platform, the scenes it loads by name
  /// (made from the edition's data under Assets/Data), and the screen and pointer.
  /// </summary>
  public static class Host {
    const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    public static void setup(GameFlavor flavor, RuntimePlatform platform, string prefsFile) {
      Engine.reset();
      FKRsGeneratedBuildInfo.flavor = flavor;
      Application.platform = platform;
      Application.isEditor = platform == RuntimePlatform.LinuxEditor || platform == RuntimePlatform.WindowsEditor
        || platform == RuntimePlatform.OSXEditor;
      PlayerPrefs.file = prefsFile;
      var edition = JsonDocument.Parse(File.ReadAllText(dataFile(flavor.ToString().ToLowerInvariant())));
      Engine.addScene(SRScenes.Loader.name, buildLoader);
      Engine.addScene("Main", () => buildMain(edition.RootElement));
      foreach (var world in edition.RootElement.GetProperty("worlds").EnumerateArray()) {
        var prefix = world.GetProperty("prefix").GetString();
        for (var n = 1; n <= world.GetProperty("numberOfLevels").GetInt32(); n++)
          Engine.addScene($"{prefix}-{n}", () => new GameObject("Level").AddComponent<Level>());
      }
    }

    public static void start() => SceneManager.LoadScene(SRScenes.Loader.name);

    static string dataFile(string name) {
      var path = Path.Combine(AppContext.BaseDirectory, "Assets", "Data", (name == "production" ? "fkrs" : name) + ".json");
      if (!File.Exists(path)) throw new FileNotFoundException($"No data for this edition yet: {path}");
      return path;
    }

    static void buildLoader() {
      var go = new GameObject("Loader", typeof(RectTransform));
      var loader = go.AddComponent<Loader>();
      fill(go);
      JsonUtility.FromJsonOverwrite(File.ReadAllText(dataFile("loader")), loader);
    }

    static void buildMain(JsonElement data) {
      var main = new GameObject("Main").AddComponent<Main>();
      var cars = data.GetProperty("cars").EnumerateArray().ToDictionary(
        c => c.GetProperty("name").GetString(),
        c => prefab<CarSprites>(c.GetProperty("name").GetString(), car => apply(c, car))
      );
      var gameData = (DataForGameType) child(main, "Data", FKRsGeneratedBuildInfo.flavor == GameFlavor.PRODUCTION
        ? typeof(DataForGameTypeFKR) : FKRsGeneratedBuildInfo.flavor == GameFlavor.ADVANCED
        ? typeof(DataForGameTypeAdvanced) : typeof(DataForGameTypePony));
      main.gameData = gameData;
      var game = data.GetProperty("game");
      apply(game, gameData);
      gameData.cars = game.GetProperty("soldCars").EnumerateArray().Select(n => cars[n.GetString()]).ToArray();
      gameData.worlds = data.GetProperty("worlds").EnumerateArray().Select(w => {
        var world = (WorldBinding) child(gameData, "World " + w.GetProperty("prefix").GetString(), typeof(WorldBinding));
        apply(w, world);
        world.cars = w.GetProperty("carNames").EnumerateArray().Select(n => cars[n.GetString()]).ToArray();
        world.levelSelectScreenPrefab = prefab<LevelSelectScreen>("LevelSelect");
        return world;
      }).ToArray();
      gameData.gamePrefabs = new DataForGameType.GamePrefabs {
        dialogPrefab = prefab<DialogBinding>("Dialog", d => {
          fill(d.gameObject);
          d.button1Text.transform.SetParent(d.button1.transform, false);
          d.button2Text.transform.SetParent(d.button2.transform, false);
        }),
        backButton = prefab<RectTransform>("Back"),
        settingsButton = prefab<RectTransform>("Settings")
      };
      if (gameData is DataForGameTypeFKR fkr) currencyModule(fkr.currencyModule);

      var screens = (ScreensBinding) child(main, "Screens", typeof(ScreensBinding));
      foreach (var f in typeof(ScreensBinding).GetFields().Where(f => typeof(Screen).IsAssignableFrom(f.FieldType)))
        f.SetValue(screens, child(screens, f.Name, f.FieldType));
      link(screens.carSelect, "screenPrefab", prefab<CarSelectScreen>("CarSelect"));
      main.screens = screens;
      child(screens.settings, "sound", typeof(SoundToggle));
      child(screens.settings, "music", typeof(MusicToggle));
      ((AccelerometerToggle) child(screens.settings, "tilt", typeof(AccelerometerToggle))).enablesAccelerometer = true;
      main.additionalButtonsPanel = (RectTransform) child(main, "Buttons", typeof(RectTransform));
      main.canvasForeground = (RectTransform) child(main, "Foreground", typeof(RectTransform));
      main.ageQuestionBinding = prefab<AgeQuestionBinding>("AgeQuestion");
      main.splashGo = prefab<Transform>("Splash").gameObject;
      main.smokeGo = prefab<Transform>("Smoke").gameObject;
      fill(main.gameObject);
      main.offerwall.gameObject.SetActive(false);
      foreach (var p in data.GetProperty("screens").EnumerateObject())
        apply(p.Value, typeof(ScreensBinding).GetField(p.Name).GetValue(screens));
    }

    static void currencyModule(DataForGameTypeFKR.CurrencyModule m) {
      m.currencyManager = prefab<GlobalCurrency>("Coins");
      m.buyCoinsScreen = prefab<BuyCoinsScreen>("BuyCoins", s => {
        fill(s.gameObject);
        for (var i = 0; i < m.buyCoins.Count; i++) {
          var button = (BuyCoinsButton) child(s.buyCoinsDialog, "pack" + (i + 1), typeof(BuyCoinsButton));
          button.button = button.gameObject.AddComponent<UIClickForwarder>();
          fill(button.gameObject);
          s.buyCoinsDialog.buyCoinsButtons.Add(button);
        }
      });
      m.buyBoxScreen = prefab<BuyBoxScreen>("BuyBox");
      m.lotteryScreen = prefab<LotteryScreen>("Lottery", s => {
        s.greatButton = (UIClickForwarder) child(s, "Great", typeof(UIClickForwarder));
        ((Text) child(s.greatButton, "text", typeof(Text))).text = "Great";
        s.targets = Enumerable.Range(1, 3).Select(i => child(s, "target" + i, typeof(RectTransform)).transform).ToArray();
        s.prefab = prefab<LotteryBoxBinding>("LotteryBox", b => {
          var car = b.carButton = (CarButtonLottery) child(b, "carButton", typeof(CarButtonLottery));
          car.priceTextGO = child(car, "price", typeof(RectTransform)).gameObject;
          car.priceText = (Text) child(car.priceTextGO.transform, "priceText", typeof(Text));
          car.carNameGO = child(car, "name", typeof(RectTransform)).gameObject;
          car.carName = (Text) child(car.carNameGO.transform, "carName", typeof(Text));
        });
      });
      m.lotteryButton = prefab<BuyBoxButton>("BoxButton");
    }

    /// <summary>Fills empty serialized fields three levels deep (each pass fills two).</summary>
    static void fill(GameObject go) {
      Engine.fillPlaceholders(go);
      Engine.fillPlaceholders(go);
    }

    static Component child(Component parent, string name, Type type) {
      var go = new GameObject(name, typeof(RectTransform));
      go.transform.SetParent(parent.transform, false);
      return type == typeof(RectTransform) ? go.transform : go.AddComponent(type);
    }

    /// <summary>An asset object (never in a scene), its empty fields filled after `setup`.</summary>
    static T prefab<T>(string name, Action<T> setup = null) where T : Component => Engine.prefab(() => {
      var go = new GameObject(name, typeof(RectTransform));
      var c = typeof(Transform).IsAssignableFrom(typeof(T)) ? (T) (Component) go.transform : go.AddComponent<T>();
      setup?.Invoke(c);
      fill(go);
      return c;
    });

    static void apply(JsonElement json, object o) => JsonUtility.FromJsonOverwrite(json.GetRawText(), o);

    /// <summary>Sets a serialized field, as the scene file would.</summary>
    static void link(object o, string field, object value) {
      for (var t = o.GetType(); t != null; t = t.BaseType) {
        var f = t.GetField(field, FIELDS | BindingFlags.DeclaredOnly);
        if (f != null) { f.SetValue(o, value); return; }
      }
      throw new MissingFieldException(o.GetType().Name, field);
    }

    // ---- the screen and the pointer

    static string label(GameObject go) => go.name.Replace("(Clone)", "");

    static bool clickable(GameObject go) => go.GetComponent<UIClickForwarder>() != null;

    /// <summary>Presses the clickable object of that name (or showing that text) on screen, dialogs first.</summary>
    public static bool click(string name) {
      var buttons = Engine.onScreen().Where(clickable).ToList();
      var inDialog = buttons.Where(b => owner(b) is DialogBinding).ToList();
      var target = find(inDialog, name) ?? (inDialog.Count > 0 ? null : find(buttons, name));
      return target != null && Engine.click(target);
    }

    static GameObject find(List<GameObject> buttons, string name) =>
      buttons.FirstOrDefault(b => label(b) == name) ?? buttons.FirstOrDefault(b => texts(b).Contains(name));

    static bool inClickable(GameObject go) {
      for (var t = go.transform; t != null && !(owner(t.gameObject)?.gameObject == t.gameObject); t = t.parent)
        if (clickable(t.gameObject)) return true;
      return false;
    }

    static IEnumerable<string> texts(GameObject go) =>
      go.GetComponentsInChildren<Text>(false).Select(t => t.text).Where(t => t.Length > 0);

    static Component owner(GameObject go) {
      for (var t = go.transform; t != null; t = t.parent) {
        var c = (Component) t.GetComponent<DialogBinding>() ?? t.GetComponent<Screen>() ?? (Component) t.GetComponent<Loader>();
        if (c != null) return c;
      }
      return null;
    }

    public static bool loading => SceneManager.GetSceneByName(SRScenes.Loader.name).isLoaded;

    public static Screen activeScreen =>
      Engine.onScreen().Select(go => go.GetComponent<Screen>()).FirstOrDefault(s => s != null);

    /// <summary>The loader's status and bar while it is loaded.</summary>
    public static string loaderStatus() {
      var loader = Engine.onScreen().Select(go => go.GetComponent<Loader>()).FirstOrDefault(l => l != null);
      if (loader == null) return null;
      var status = loader.GetComponentsInChildren<Text>(true).FirstOrDefault();
      var slider = loader.GetComponentsInChildren<Slider>(true).FirstOrDefault();
      return $"{status?.text} [{slider?.value:0%}]";
    }

    /// <summary>The shown screens and dialogs, each with its texts and buttons, and the buttons beside them.</summary>
    public static string screen() {
      var sb = new StringBuilder();
      foreach (var group in Engine.onScreen().GroupBy(owner)) {
        var o = group.Key;
        var title = o is DialogBinding ? "Dialog" : o is Loader ? "Loader" : o is Screen s ? $"Screen {label(s.gameObject)}" : "Beside the screens";
        var textLines = group.Where(go => !inClickable(go)).SelectMany(go => go.GetComponents<Text>())
          .Where(t => t.text.Length > 0).Select(t => $"{label(t.gameObject)}: {t.text.Replace("\n", " ")}");
        var buttons = group.Where(clickable).Select(b => {
          var text = string.Join(" ", texts(b));
          return text.Length > 0 && text != label(b) ? $"{label(b)} ({text})" : label(b);
        });
        var b = string.Join(", ", buttons);
        if (b.Length == 0 && !textLines.Any() && !(o is Screen) && !(o is DialogBinding)) continue;
        sb.AppendLine($"[{title}]");
        foreach (var t in textLines) sb.AppendLine($"  {t}");
        if (b.Length > 0) sb.AppendLine($"  buttons: {b}");
      }
      return sb.ToString();
    }
  }
}
