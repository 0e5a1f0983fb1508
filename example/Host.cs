/*
 * Builds the game's Unity scenes from each edition's JSON data and drives its on-screen UI by
 * name. `setup` registers a builder for the loader scene, for Main and for one "prefix-n" scene
 * per world level, and `start` then loads the loader scene, so `setup` must run first. Each
 * builder creates GameObjects and copies JSON onto components with `apply`. It sets non-public
 * serialized fields by reflection with `link`, and `fill` and `prefab` fill whatever is still
 * empty. The pointer and screen helpers take what `Engine.onScreen` shows and group it by its
 * owning dialog, screen or loader.
 */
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
using Assets.Code.Firefighters;
using Assets.Code.GameType;
using Assets.Code.Init;
using Assets.Code.Models;
using Assets.Code.Pony;
using Assets.Code.Screens;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.Coins;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Forwarded;
using Assets.Code.Screens.Lottery;
using Assets.Code.Screens.PlayUI;
using Assets.Code.Screens.Unlock;
using Assets.Code.Sounds;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.BuildTools.Gradle;
using com.beltelor.LORVARELLib.Components;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Screen = Assets.Code.Screens.Screen;

namespace Example {
  /// <summary>
  /// What Unity does for the game: the build's edition and platform, the scenes it loads by name
  /// (made from the edition's data under Assets/Data), and the screen and pointer.
  /// </summary>
  public static class Host {
    /// <summary>
    /// Instance fields, public or not, so reflection can reach private serialized fields; static
    /// fields are never matched.
    /// </summary>
    const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>
    /// Each call starts with `Engine.reset` and then registers everything again, so one process can
    /// set up several editions in turn.
    /// </summary>
    public static void setup(GameFlavor flavor, RuntimePlatform platform, string prefsFile) {
      Engine.reset();
      FKRsGeneratedBuildInfo.flavor = flavor;
      Application.platform = platform;
      // True only for the three editor platforms; every player platform leaves it false.
      Application.isEditor = platform == RuntimePlatform.LinuxEditor || platform == RuntimePlatform.WindowsEditor
        || platform == RuntimePlatform.OSXEditor;
      PlayerPrefs.file = prefsFile;
      // The file name is the flavor in lower case, so PRODUCTION reads "production", which
      // `dataFile` maps to fkrs.json. The parsed document is captured by the Main and level
      // builders, so every build of those scenes reads this same root.
      var edition = JsonDocument.Parse(File.ReadAllText(dataFile(flavor.ToString().ToLowerInvariant())));
      Engine.addResource("LORVARELGame BlockUI", prefab<com.beltelor.LORVARELGame.LORVARELGameBlockUI>("LORVARELGame BlockUI"));
      Engine.addScene(SRScenes.Loader.name, buildLoader);
      // A lambda, so the Main scene is built from the data when it loads, not during `setup`.
      Engine.addScene("Main", () => buildMain(edition.RootElement));
      foreach (var world in edition.RootElement.GetProperty("worlds").EnumerateArray()) {
        var prefix = world.GetProperty("prefix").GetString();
        // Levels are numbered from 1: a world with prefix "A" and numberOfLevels 3 registers
        // "A-1", "A-2" and "A-3".
        for (var n = 1; n <= world.GetProperty("numberOfLevels").GetInt32(); n++) {
          // The for variable is a single variable shared by every iteration. Without this copy,
          // every level lambda would see its final value, numberOfLevels + 1.
          var number = n;
          // The layout is picked by level number alone, so "A-2" and "B-2" get the same ground and
          // finish; only the fires come from the world.
          Engine.addScene($"{prefix}-{n}", () => { buildLevel(edition.RootElement, number); fires(world); });
        }
      }
    }

    public static void start() => SceneManager.LoadScene(SRScenes.Loader.name);

    /// <summary>
    /// A missing file throws FileNotFoundException with the full path, so an edition without data
    /// fails inside `setup`, before any scene is registered.
    /// </summary>
    static string dataFile(string name) {
      var path = Path.Combine(AppContext.BaseDirectory, "Assets", "Data", (name == "production" ? "fkrs" : name) + ".json");
      if (!File.Exists(path)) throw new FileNotFoundException($"No data for this edition yet: {path}");
      return path;
    }

    static void buildLoader() {
      var go = new GameObject("Loader", typeof(RectTransform));
      var loader = go.AddComponent<Loader>();
      fill(go);
      // The JSON is applied after `fill`, so the fields loader.json names override the
      // placeholders.
      JsonUtility.FromJsonOverwrite(File.ReadAllText(dataFile("loader")), loader);
    }

    /// <summary>
    /// A level scene: its `Level` and, when the edition's data has level n's layout (`levels`, the same for
    /// every world), the ground (a Ferr2D terrain's edge collider through `ground`'s points) and the finish
    /// line at x = `finish`.
    /// </summary>
    static void buildLevel(JsonElement data, int number) {
      var level = new GameObject("Level").AddComponent<Level>();
      // A Level component is always created. With three entries in levels, number 4 returns here
      // with a bare Level, and number 2 uses levels[1].
      if (!data.TryGetProperty("levels", out var levels) || levels.GetArrayLength() < number) return;
      var layout = levels[number - 1];
      apply(layout, level);
      var ground = new GameObject("Ground", typeof(Ferr2DT_PathTerrain), typeof(EdgeCollider2D));
      // Each entry of `ground` is an [x, y] pair turned into one collider point by `vector`.
      ground.GetComponent<EdgeCollider2D>().points = layout.GetProperty("ground").EnumerateArray().Select(vector).ToArray();
      // The level part is a child object of the level, and it holds the finish line's transform.
      level.worldBindingLp = (WorldBindingLevelPart) child(level, "Level part", typeof(WorldBindingLevelPart));
      var finish = level.worldBindingLp.finishLine = new GameObject("Finish").transform;
      finish.position = new Vector3(layout.GetProperty("finish").GetSingle(), 0);
    }

    /// <summary>The world's fires (`fires`: their positions), in each of its levels.</summary>
    static void fires(JsonElement world) {
      // A world without `fires` adds none, and its levels then have no fire objects.
      if (!world.TryGetProperty("fires", out var fires)) return;
      foreach (var xy in fires.EnumerateArray())
        new GameObject("Fire", typeof(FirefighterFire)).transform.position = vector(xy);
    }

    /// <summary>
    /// Reads the first two array elements as floats. Extra elements are ignored, and fewer than two
    /// make the indexer throw.
    /// </summary>
    static Vector2 vector(JsonElement xy) => new Vector2(xy[0].GetSingle(), xy[1].GetSingle());

    /// <summary>
    /// The car that every world drives (`car`): a body with a box and wheels hung on it, on their layers; a
    /// component `type` other than Car (the pony) gets its own parts in `setup`.
    /// </summary>
    static Car car(JsonElement data, Type type = null, Action<Car> setup = null) => prefab<Transform>("Car", t => {
      // `type` must be Car or a subclass of it, or the cast throws; null means Car itself.
      var car = (Car) t.gameObject.AddComponent(type ?? typeof(Car));
      apply(data, car);
      // Every part is a child of the car with a Rigidbody2D and the given collider, on the given
      // layer, placed at the JSON's local `position`.
      Rigidbody2D part(string name, JsonElement json, TypeSafe.Layer layer, Type collider) {
        var go = new GameObject(name, typeof(Rigidbody2D), collider) {layer = (int) layer};
        go.transform.SetParent(car.transform, false);
        go.transform.localPosition = vector(json.GetProperty("position"));
        return go.GetComponent<Rigidbody2D>();
      }
      var body = data.GetProperty("body");
      car.body = part("Body", body, SRLayers.Body, typeof(BoxCollider2D));
      car.body.GetComponent<BoxCollider2D>().size = vector(body.GetProperty("size"));
      // ToArray runs the lazy Select now, inside the prefab setup. Without it, no wheel objects
      // would be created until `car.wheels` was enumerated.
      car.wheels = data.GetProperty("wheels").EnumerateArray().Select(w => {
        var wheel = part("Wheel", w, SRLayers.Wheel, typeof(CircleCollider2D));
        wheel.GetComponent<CircleCollider2D>().radius = w.GetProperty("radius").GetSingle();
        wheel.gameObject.AddComponent<HingeJoint2D>().connectedBody = car.body;
        // The same `wheelParticles` settings go to every wheel, and a car without them gets no
        // mud.
        if (data.TryGetProperty("wheelParticles", out var mud)) wheelParticles(wheel, mud);
        return wheel;
      }).ToArray();
      // This runs after the body and wheels exist, so the pony setup can put its animation and
      // trail on `c.body`.
      setup?.Invoke(car);
    }).GetComponent<Car>();

    /// <summary>A wheel's mud (`wheelParticles`): a particle system emitting while the wheel touches the terrain.</summary>
    static void wheelParticles(Rigidbody2D wheel, JsonElement data) {
      var mud = child(wheel, "Mud", typeof(ParticleSystem));
      // The emitter type is looked up by its name in the assembly that holds Car.
      var emitter = mud.gameObject.AddComponent(typeof(Car).Assembly.GetType("Assets.Code.WheelParticles"));
      apply(data, emitter);
      link(emitter, "wheelJoint", wheel.GetComponent<HingeJoint2D>());
      link(emitter, "mudParticles", mud);
      // A mask with only the Terrain layer's bit set, that is 1 shifted left by the layer number.
      link(emitter, "layerMask", (LayerMask) (1 << (int) SRLayers.Terrain));
    }

    static void buildMain(JsonElement data) {
      var main = new GameObject("Main").AddComponent<Main>();
      // Car prefabs are keyed by their `name`, and each gets its own JSON entry applied. A
      // duplicate name makes ToDictionary throw.
      var cars = data.GetProperty("cars").EnumerateArray().ToDictionary(
        c => c.GetProperty("name").GetString(),
        c => prefab<CarSprites>(c.GetProperty("name").GetString(), car => apply(c, car))
      );
      // PRODUCTION picks the FKR data, ADVANCED the Advanced data, and any other flavor the Pony
      // data.
      var gameData = (DataForGameType) child(main, "Data", FKRsGeneratedBuildInfo.flavor == GameFlavor.PRODUCTION
        ? typeof(DataForGameTypeFKR) : FKRsGeneratedBuildInfo.flavor == GameFlavor.ADVANCED
        ? typeof(DataForGameTypeAdvanced) : typeof(DataForGameTypePony));
      main.gameData = gameData;
      var game = data.GetProperty("game");
      apply(game, gameData);
      // Sold cars are looked up by name, so a name missing from `cars` throws
      // KeyNotFoundException.
      gameData.cars = game.GetProperty("soldCars").EnumerateArray().Select(n => cars[n.GetString()]).ToArray();
      // Null for Pony even when `car` exists. `ponyParts` builds the pony's car and gives it to
      // every world.
      var carPhysics = data.TryGetProperty("car", out var carData) && !(gameData is DataForGameTypePony) ? car(carData) : null;
      // Each world becomes a child named "World " plus its prefix. Every world shares one
      // LevelSelect prefab, which the Advanced edition replaces in `advancedScreens`.
      gameData.worlds = data.GetProperty("worlds").EnumerateArray().Select(w => {
        var world = (WorldBinding) child(gameData, "World " + w.GetProperty("prefix").GetString(), typeof(WorldBinding));
        apply(w, world);
        world.cars = w.GetProperty("carNames").EnumerateArray().Select(n => cars[n.GetString()]).ToArray();
        world.levelSelectScreenPrefab = prefab<LevelSelectScreen>("LevelSelect");
        world.carPhysics = carPhysics;
        // A world with fires shares one extinguish sound among them.
        if (w.TryGetProperty("fires", out _))
          world.gameObject.AddComponent<FirefightersOnLoad>().extinguishedSound = (SoundInfo) child(world, "Extinguished", typeof(SoundInfo));
        return world;
      }).ToArray();
      gameData.gamePrefabs = new DataForGameType.GamePrefabs {
        dialogPrefab = prefab<DialogBinding>("Dialog", d => {
          // The dialog is filled first so that button1Text and button2Text exist. Moving them
          // under their buttons lets `find` match a button by the text it shows.
          fill(d.gameObject);
          d.button1Text.transform.SetParent(d.button1.transform, false);
          d.button2Text.transform.SetParent(d.button2.transform, false);
        }),
        backButton = prefab<RectTransform>("Back"),
        settingsButton = prefab<RectTransform>("Settings")
      };
      if (gameData is DataForGameTypeFKR fkr) currencyModule(fkr.currencyModule);
      if (gameData is DataForGameTypePony pony) ponyParts(pony, data);
      // The store lists what the build tools publish for this edition, under the skus of the platform that runs.
      OnePF.OpenIAB.publish(JsonSerializer.Serialize(new {iaps = gameData.getIaps().Select(i => {
        // Each item's JSON gets its `sku` replaced by the sku for the current
        // `Application.platform`.
        var iap = i.iap.toJson();
        iap["sku"] = i.iap.skuForPlatform(Application.platform);
        return iap;
      })}));

      var screens = (ScreensBinding) child(main, "Screens", typeof(ScreensBinding));
      // Each public field of ScreensBinding whose type is a Screen gets a child named after the
      // field, with a component of that field's type.
      foreach (var f in typeof(ScreensBinding).GetFields().Where(f => typeof(Screen).IsAssignableFrom(f.FieldType)))
        f.SetValue(screens, child(screens, f.Name, f.FieldType));
      link(screens.carSelect, "screenPrefab", prefab<CarSelectScreen>("CarSelect"));
      screens.play.controls = (StandardPlayUI) child(screens.play, "controls", typeof(StandardPlayUI));
      // Builds the normal finished screen: the winnings box first, then `fill`, then the labels on
      // the children named wonGO and lostGO. Last comes `resultPanels` with no extra fields, which
      // moves only the restart, next and home buttons.
      link(screens.levelFinished, "normal", prefab<LevelFinishedScreen>("LevelFinished", s => {
        var winnings = (WinningsBox) child(s, "winningsBox", typeof(WinningsBox));
        fill(winnings.gameObject);
        link(s, "winningsBox", winnings);
        link(s, "box", winnings.box);
        fill(s.gameObject);
        foreach (var t in s.GetComponentsInChildren<Transform>(true).Where(t => t.name == "wonGO" || t.name == "lostGO"))
          t.gameObject.AddComponent<Text>().text = t.name == "wonGO" ? "Level complete!" : "Level failed";
        resultPanels(s, new string[0], new string[0]);
      }));
      main.screens = screens;
      child(screens.settings, "sound", typeof(SoundToggle));
      child(screens.settings, "music", typeof(MusicToggle));
      // One accelerometer toggle per mode: tilt, or the play screen's touch buttons.
      ((AccelerometerToggle) child(screens.settings, "tilt", typeof(AccelerometerToggle))).enablesAccelerometer = true;
      // The touch toggle keeps enablesAccelerometer at its default, unlike the tilt toggle above.
      child(screens.settings, "touch", typeof(AccelerometerToggle));
      main.additionalButtonsPanel = (RectTransform) child(main, "Buttons", typeof(RectTransform));
      main.canvasForeground = (RectTransform) child(main, "Foreground", typeof(RectTransform));
      main.ageQuestionBinding = prefab<AgeQuestionBinding>("AgeQuestion", b => {
        fill(b.gameObject);
        b.option.gameObject.AddComponent<Text>();
      });
      main.splashGo = prefab<Transform>("Splash").gameObject;
      main.smokeGo = prefab<Transform>("Smoke").gameObject;
      // Runs after all the explicit children, so only fields still empty get placeholders; the
      // toggle and redeem steps below read what it filled.
      fill(main.gameObject);
      // The settings toggles show their state.
      foreach (var t in screens.settings.GetComponentsInChildren<ToggleBinding>(true)) {
        t.whenEnabled.AddComponent<Text>().text = "on";
        t.whenDisabled.AddComponent<Text>().text = "off";
      }
      // The redeem line holds the code field and its button.
      var redeemLine = (GameObject) typeof(SettingsScreen).GetField("redeemCodeLine", FIELDS).GetValue(screens.settings);
      screens.settings.redeemField.transform.SetParent(redeemLine.transform, false);
      screens.settings.redeemCode.transform.SetParent(redeemLine.transform, false);
      main.offerwall.gameObject.SetActive(false);
      // Each property of `screens` must name a public ScreensBinding field; any other name makes
      // GetField return null and the call throw. Its JSON then overwrites that screen.
      foreach (var p in data.GetProperty("screens").EnumerateObject())
        apply(p.Value, typeof(ScreensBinding).GetField(p.Name).GetValue(screens));
      if (gameData is DataForGameTypeAdvanced advanced) advancedScreens(advanced, screens);
      // The main scene's objects outlive the level scenes, which load in single mode.
      Object.DontDestroyOnLoad(main.gameObject);
    }

    /// <summary>
    /// The Advanced edition's level select (level buttons with stars, the level info and fuel refill
    /// panels) and level finished screen; goal checks and stars carry a mark, as their art would show.
    /// </summary>
    static void advancedScreens(DataForGameTypeAdvanced data, ScreensBinding screens) {
      // Empty sprites named after AchievementType's members, listed in value order. When the
      // values run from 0, `iconByType`'s index lands on the sprite with the matching name.
      var icons = prefab<Assets.Code.Advanced.AchievementIcons>("AchievementIcons", i => link(i, "byType",
        Enum.GetNames(typeof(WorldBinding.AchievementType)).Select(n => new Sprite {name = n}).ToArray()));
      // Fills the screen, then gives every goal row, inactive ones included, the shared icons and
      // a check mark.
      void goals(Component screen) {
        fill(screen.gameObject);
        foreach (var a in screen.GetComponentsInChildren<AchievementInfoBinding>(true)) {
          a.iconPack = icons;
          mark(a.checkActive, "✓");
          if (a is AchievementInfoEndLevelBinding e) {
            mark(e.checkGotPreviously, "✓ before");
            // Moves the "before" check to the end of its siblings.
            e.checkGotPreviously.transform.SetSiblingIndex(int.MaxValue);
          }
        }
      }
      var levelSelect = prefab<LevelSelectScreenAdvanced>("LevelSelect", s => {
        // The level panel and its single button are children made here and linked into the private
        // fields the screen reads.
        var panel = child(s, "levels", typeof(Assets.Code.Screens.ScreenElements.LevelSelectPanelBase));
        var button = (LevelButtonAdvanced) child(panel, "level", typeof(LevelButtonAdvanced));
        link(panel, "levelButton", button);
        link(s, "levelSelectPanel", panel);
        goals(s);
        foreach (var star in new[] {button.star1, button.star2, button.star3, button.specialStar}) mark(star.gameObject, "★");
      });
      // Every world gets the Advanced level select in place of the shared one.
      foreach (var world in data.worlds) world.levelSelectScreenPrefab = levelSelect;
      link(screens.levelFinished, "advanced", prefab<LevelFinishedScreenAdvanced>("LevelFinishedAdvanced", s => {
        goals(s);
        // A won level shows its time, best time and record too; a lost one says so.
        resultPanels(s, new[] {"timeText", "bestTime", "levelLabel", "newRecord"}, new[] {"levelFailed"});
        // newRecord is not public, so it is read by reflection and then labelled.
        mark(((Component) typeof(LevelFinishedScreenAdvanced).GetField("newRecord", FIELDS).GetValue(s)).gameObject, "New record!");
        foreach (var star in s.GetComponentsInChildren<StarWithParticlesBinding>(true)) star.animation.transform.localScale = Vector3.zero;
      }));
    }

    /// <summary>
    /// A level's result in its won and lost panels: restart, next and home (and `won`) show after a win,
    /// restart2 and home2 (and `lost`) after a loss.
    /// </summary>
    static void resultPanels(LevelFinishedScreenBase s, string[] won, string[] lost) {
      // Reads a field of `s` through the given type. wonGO and lostGO are read through
      // LevelFinishedScreenBase, because reflection on the derived type does not return private
      // fields declared in a base class.
      object field(Type t, string name) => t.GetField(name, FIELDS).GetValue(s);
      // `lost` now also holds "restart2" and "home2". The loop below uses it both to list the
      // fields and to pick each one's panel.
      lost = lost.Concat(new[] {"restart2", "home2"}).ToArray();
      // Every named field must hold a Component, which is reparented under wonGO or lostGO; a null
      // field throws.
      foreach (var f in won.Concat(new[] {"restart", "next", "home"}).Concat(lost))
        ((Component) field(s.GetType(), f)).transform.SetParent(
          ((GameObject) field(typeof(LevelFinishedScreenBase), lost.Contains(f) ? "lostGO" : "wonGO")).transform, false);
    }

    /// <summary>
    /// The label is a child Text object named like its object, so the text shows beside the name in
    /// `screen`.
    /// </summary>
    static void mark(GameObject go, string text) => ((Text) child(go.transform, go.name, typeof(Text))).text = text;

    static void currencyModule(DataForGameTypeFKR.CurrencyModule m) {
      m.currencyManager = prefab<GlobalCurrency>("Coins");
      m.buyCoinsScreen = prefab<BuyCoinsScreen>("BuyCoins", s => {
        // Fills first so that buyCoinsDialog exists. Then one button per `buyCoins` entry is
        // added: three entries make pack1, pack2 and pack3, each with a click forwarder.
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
        // Exactly three target transforms, named target1 to target3.
        s.targets = Enumerable.Range(1, 3).Select(i => child(s, "target" + i, typeof(RectTransform)).transform).ToArray();
        // Each lottery box's car button has its price and name as child objects holding their
        // Text.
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

    /// <summary>The customise screen (its tab, colour and item buttons) and the pony that runs the levels, one skeleton for both.</summary>
    static void ponyParts(DataForGameTypePony pony, JsonElement data) {
      // Lazy; it is enumerated once, when the skeleton data is created, and each slot gets an
      // attachment with its own name.
      var slots = data.GetProperty("pony").GetProperty("slots").EnumerateArray().Select(s => s.GetString());
      var skeleton = new SkeletonDataAsset {
        name = "Pony", skeletonData = new SkeletonData(slots.Select(s => new SlotData(s, new Attachment(s))).ToArray())
      };
      // Adds a "pony" skeleton animation with its mesh parts. The customise screen and the car
      // body both use it, so both show the one skeleton.
      Func<Component, SkeletonAnimation> animation = parent => {
        var a = (SkeletonAnimation) child(parent, "pony", typeof(SkeletonAnimation));
        a.gameObject.AddComponent<MeshFilter>();
        a.gameObject.AddComponent<MeshRenderer>();
        a.skeletonDataAsset = skeleton;
        return a;
      };
      var screen = data.GetProperty("ponyScreen");
      pony.ponyScreenPrefab = prefab<PonyCustomizeScreen>("Customize", s => {
        apply(screen, s);
        PonyTabButton button(JsonElement j) => (PonyTabButton) child(s, j.GetProperty("button").GetString(), typeof(PonyTabButton));
        // Zip pairs tabs with JSON entries in order and stops at the shorter list. Each button is
        // a new child named by the entry's `button`.
        foreach (var (tab, j) in s.tabs.Zip(screen.GetProperty("tabs").EnumerateArray())) tab.button = button(j);
        foreach (var (color, j) in s.colors.Zip(screen.GetProperty("colors").EnumerateArray())) color.button = button(j);
        link(s, "pony", animation(s));
        link(s, "itemsParent", child(s, "items", typeof(RectTransform)));
        // The badges' art is a label here.
        link(s, "itemButtonPrefab", prefab<PonyItemButton>("Item", b => {
          fill(b.gameObject);
          foreach (var (badge, text) in new[] {(b.equippedImage, "worn"), (b.getFreeImage, "free with an ad"), (b.getPremiumImage, "full game")})
            badge.AddComponent<Text>().text = text;
        }));
      });
      // The pony runs on the body with its skeleton and its trail (widening with speed) on it.
      var ponyCar = car(data.GetProperty("car"), typeof(Car).Assembly.GetType("Assets.Code.PonyCar"), c => {
        link(c, "ponyAnimation", animation(c.body));
        var trail = (Assets.Code.Components.PonyTrailSizer) child(c.body, "trail", typeof(Assets.Code.Components.PonyTrailSizer));
        trail.trail = trail.gameObject.AddComponent<TrailRenderer>();
        apply(data.GetProperty("car").GetProperty("trail"), trail);
      });
      // Replaces the null carPhysics that buildMain gave the Pony worlds.
      foreach (var world in pony.worlds) world.carPhysics = ponyCar;
    }

    /// <summary>Fills empty serialized fields three levels deep (each pass fills two).</summary>
    static void fill(GameObject go) {
      Engine.fillPlaceholders(go);
      Engine.fillPlaceholders(go);
    }

    static Component child(Component parent, string name, Type type) {
      var go = new GameObject(name, typeof(RectTransform));
      go.transform.SetParent(parent.transform, false);
      // For RectTransform the object's own transform is returned, since the object already has
      // one.
      return type == typeof(RectTransform) ? go.transform : go.AddComponent(type);
    }

    /// <summary>An asset object (never in a scene), its empty fields filled after `setup`.</summary>
    static T prefab<T>(string name, Action<T> setup = null) where T : Component => Engine.prefab(() => {
      var go = new GameObject(name, typeof(RectTransform));
      // A Transform type (for example prefab<Transform>("Car")) uses the object's own
      // RectTransform; any other type is added as a component.
      var c = typeof(Transform).IsAssignableFrom(typeof(T)) ? (T) (Component) go.transform : go.AddComponent<T>();
      setup?.Invoke(c);
      // Runs after `setup`, so the values setup sets stay and only the fields still empty get
      // placeholders.
      fill(go);
      return c;
    });

    /// <summary>
    /// Fields named in the JSON are overwritten, and the rest of the object keeps its values.
    /// </summary>
    static void apply(JsonElement json, object o) => JsonUtility.FromJsonOverwrite(json.GetRawText(), o);

    /// <summary>Sets a serialized field, as the scene file would.</summary>
    static void link(object o, string field, object value) {
      // Walks from the runtime type up to object, with DeclaredOnly so each type's private fields
      // are seen. The most derived declaration wins, and a name no type declares throws
      // MissingFieldException.
      for (var t = o.GetType(); t != null; t = t.BaseType) {
        var f = t.GetField(field, FIELDS | BindingFlags.DeclaredOnly);
        if (f != null) { f.SetValue(o, value); return; }
      }
      throw new MissingFieldException(o.GetType().Name, field);
    }

    // ---- the screen and the pointer

    static string label(GameObject go) => go.name.Replace("(Clone)", "");

    static bool clickable(GameObject go) => go.GetComponent<UIClickForwarder>() != null || go.GetComponent<PedalButton>() != null;

    /// <summary>Presses the clickable object of that name (or showing that text) on screen, dialogs first.</summary>
    public static bool click(string name) {
      // Dialog buttons are searched first. If a dialog shows any button and none matches, the
      // click fails without looking behind it: with a dialog showing "OK", click("Play") returns
      // false.
      var buttons = Engine.onScreen().Where(clickable).ToList();
      var inDialog = buttons.Where(b => owner(b) is DialogBinding).ToList();
      var target = find(inDialog, name) ?? (inDialog.Count > 0 ? null : find(buttons, name));
      return target != null && Engine.click(target);
    }

    /// <summary>Holds the pointer down on the button of that name (as `click` finds it) for that many seconds.</summary>
    public static bool hold(string name, float seconds) {
      // Unlike `click`, this gives open dialogs no precedence.
      var target = find(Engine.onScreen().Where(clickable).ToList(), name);
      return target != null && Engine.hold(target, seconds);
    }

    /// <summary>Sets the text of the input field of that name on screen, as typing into it would.</summary>
    public static bool type(string name, string text) {
      // The first object on screen with that name (minus "(Clone)") that has an InputField. Its
      // text is set directly, and false means no such field.
      var field = Engine.onScreen().Where(go => label(go) == name).Select(go => go.GetComponent<InputField>()).FirstOrDefault(f => f != null);
      if (field != null) field.text = text;
      return field != null;
    }

    /// <summary>The button of that name, else the one that itself shows that text (not through a button inside it).</summary>
    static GameObject find(List<GameObject> buttons, string name) =>
      buttons.FirstOrDefault(b => label(b) == name) ?? buttons.FirstOrDefault(b =>
        b.GetComponentsInChildren<Text>(false).Any(t => t.text == name && clickableAbove(t.gameObject) == b));

    /// <summary>
    /// The nearest clickable object at or above `go`, or null if there is none up to the root.
    /// </summary>
    static GameObject clickableAbove(GameObject go) {
      var t = go.transform;
      while (t != null && !clickable(t.gameObject)) t = t.parent;
      return t?.gameObject;
    }

    static bool inClickable(GameObject go) {
      // Walks up from `go` and stops at its owner's object. Any clickable object in between, `go`
      // itself included, keeps its texts out of `screen`'s text lines.
      for (var t = go.transform; t != null && !(owner(t.gameObject)?.gameObject == t.gameObject); t = t.parent)
        if (clickable(t.gameObject)) return true;
      return false;
    }

    /// <summary>
    /// Only active Text components, with empty texts dropped.
    /// </summary>
    static IEnumerable<string> texts(GameObject go) =>
      go.GetComponentsInChildren<Text>(false).Select(t => t.text).Where(t => t.Length > 0);

    static Component owner(GameObject go) {
      for (var t = go.transform; t != null; t = t.parent) {
        // On one object a dialog comes before a screen, and a screen before a loader. Null means
        // the object is outside all three, and `screen` lists such objects as "Beside the
        // screens".
        var c = (Component) t.GetComponent<DialogBinding>() ?? t.GetComponent<Screen>() ?? (Component) t.GetComponent<Loader>();
        if (c != null) return c;
      }
      return null;
    }

    public static bool loading => SceneManager.GetSceneByName(SRScenes.Loader.name).isLoaded;

    /// <summary>
    /// The first on-screen object that carries a Screen, in the order `onScreen` returns them.
    /// </summary>
    public static Screen activeScreen =>
      Engine.onScreen().Select(go => go.GetComponent<Screen>()).FirstOrDefault(s => s != null);

    /// <summary>The loader's status and bar while it is loaded.</summary>
    public static string loaderStatus() {
      // Null when no loader is on screen.
      var loader = Engine.onScreen().Select(go => go.GetComponent<Loader>()).FirstOrDefault(l => l != null);
      if (loader == null) return null;
      var status = loader.GetComponentsInChildren<Text>(true).FirstOrDefault();
      var slider = loader.GetComponentsInChildren<Slider>(true).FirstOrDefault();
      // The "0%" format multiplies by 100, so a value of 0.45 shows as "45%". With no text and no
      // slider the result is " []".
      return $"{status?.text} [{slider?.value:0%}]";
    }

    /// <summary>The shown screens and dialogs, each with its texts and buttons, and the buttons beside them.</summary>
    public static string screen() {
      var sb = new StringBuilder();
      // Objects with no owner fall into one group whose key is null.
      foreach (var group in Engine.onScreen().GroupBy(owner)) {
        var o = group.Key;
        var title = o is DialogBinding ? "Dialog" : o is Loader ? "Loader" : o is Screen s ? $"Screen {label(s.gameObject)}" : "Beside the screens";
        // Text from inside buttons is left out here and appears with its button instead. Newlines
        // are flattened so each text stays on one line.
        var textLines = group.Where(go => !inClickable(go)).SelectMany(go => go.GetComponents<Text>())
          .Where(t => t.text.Length > 0).Select(t => $"{label(t.gameObject)}: {t.text.Replace("\n", " ")}");
        var buttons = group.Where(clickable).Select(b => {
          var text = string.Join(" ", texts(b));
          // A button named "pack1" showing "100 coins" lists as "pack1 (100 coins)"; a button
          // named "Play" showing "Play" lists as "Play".
          return text.Length > 0 && text != label(b) ? $"{label(b)} ({text})" : label(b);
        });
        var b = string.Join(", ", buttons);
        // Screens and dialogs are listed even when empty. The loader and the ownerless group are
        // skipped when they have neither texts nor buttons.
        if (b.Length == 0 && !textLines.Any() && !(o is Screen) && !(o is DialogBinding)) continue;
        sb.AppendLine($"[{title}]");
        foreach (var t in textLines) sb.AppendLine($"  {t}");
        if (b.Length > 0) sb.AppendLine($"  buttons: {b}");
      }
      // Ads that are showing and GUI boxes are listed after the screen groups.
      foreach (var ad in AdSdk.AdSdkSession.showing) sb.AppendLine($"[Ad] {ad.network}: {ad.kind}");
      foreach (var box in Engine.guiBoxes) sb.AppendLine($"[GUI] box {box.position} {box.color}");
      return sb.ToString();
    }
  }
}
