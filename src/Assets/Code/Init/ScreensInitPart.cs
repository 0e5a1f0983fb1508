/*
 * Connects the menu and game screens to a ScreenController and loads level scenes when the player
 * picks one. The constructor initialises the screens, rate-us and the controller, and init() must
 * run next: it subscribes to button and screen streams and creates the back and settings buttons.
 * A world click, then a car click, then a level click fills in selectedWorld, selectedCar and
 * selectedLevelNumber, which loadLevel uses to start a scene. loadState guards loading: it moves
 * from MENU to LOADING, then to PLAYING when the level reports it has started, and back to MENU
 * whenever a non-play screen becomes active. screenChanged runs on every active-screen change and
 * sets the banner, offerwall, camera and button visibility for that screen.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Configuration;
using Assets.Code.Currency;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.Unlock;
using Assets.Code.Screens.enums;
using Assets.Code.Utils;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib;
using com.beltelor.LORVARELLib.Algorithms;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.SceneManagement;
using Screen = Assets.Code.Screens.Screen;

namespace Assets.Code.Init {
  public class ScreensInitPart {
    const uint DEFAULT_LOAD_LORVAREL_CONFIG_AT_LEVEL = 1;
    const uint DEFAULT_LOAD_LORVAREL_ADS_AT_LEVEL = 2;

    readonly Analytics analytics;
    protected readonly ITLPIAB iab;
    readonly Option<BatchOps> batchOpt;
    /// <summary>
    /// MENU is the only state in which loadLevel accepts a request, so repeated clicks while a
    /// scene is loading or playing are refused.
    /// </summary>
    enum LoadState { MENU, LOADING, PLAYING };
    /// <summary>
    /// The level-load number at which the config subsystem first tries to initialise; it is
    /// compared with the count of loads including the current one.
    /// </summary>
    readonly uint loadLORVARELConfigAt;
    readonly uint loadLORVARELAdsAt;
    protected readonly DialogFactory dialogFactory;

    [CanBeNull] public CarsSkinModel selectedCar { get; private set; }

    public readonly ScreenController sc;
    public IRxRef<WorldModel> selectedWorld { get; }
    public readonly bool useParentalGate;
    string testLevelName;
    protected LevelNumber selectedLevelNumber = default(LevelNumber);
    protected readonly ScreensBinding screens;
    readonly RateUs rateUs;
    protected readonly RectTransform additionalButtonsPanel;
    readonly bool isLevelTestMode;
    readonly DataForGameType gameData;
    readonly ImmutableArray<WorldModel> wModels;
    readonly bool singleLevelPack;
    protected readonly AdsInitPart adsPart;
    readonly Ferr2DT_PathTerrain menuTerrain;
    readonly ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens;
    readonly IDelayedInitSubsystem<LORVARELConfig> lorvarelConfig;
    LoadState loadState = LoadState.MENU;
    /// <summary>
    /// Counts finished level loads and is increased only in afterLevelLoad.
    /// </summary>
    uint levelsLoaded;
    /// <summary>
    /// Holds the result of the last showBanner call, so the banner is not shown again on every
    /// screen change unless alwaysRefreshBanner is set.
    /// </summary>
    bool bannerIsShowing;
    readonly int defaultCullingMask;
    /// <summary>
    /// Only the Menu layer bit is set; for example, a layer index of 8 gives a mask of 256.
    /// </summary>
    readonly int menuCullingMask = 1 << SRLayers.Menu.index;

    public ScreensInitPart(
      DataForGameType gameData,
      ImmutableArray<WorldModel> wModels, ScreensBinding screens, RateUs rateUs,
      RectTransform additionalButtonsPanel, IRxRef<WorldModel> selectedWorld,
      bool isLevelTestMode, AdsInitPart adsPart, Ferr2DT_PathTerrain menuTerrain,
      ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens,
      Analytics analytics, ITLPIAB iab, Option<BatchOps> batchOpt,
      IDelayedInitSubsystem<LORVARELConfig> lorvarelConfig, GameConfigBase gameConfig,
      DialogFactory dialogFactory,
      IEnumerable<Screen> additionalScreens = null, bool useParentalGate = true
    ) {
      this.screens = screens;
      this.rateUs = rateUs;
      this.additionalButtonsPanel = additionalButtonsPanel;
      this.isLevelTestMode = isLevelTestMode;
      this.gameData = gameData;
      this.wModels = wModels;
      this.adsPart = adsPart;
      this.menuTerrain = menuTerrain;
      this.buyWholeGameScreens = buyWholeGameScreens;
      this.lorvarelConfig = lorvarelConfig;
      this.dialogFactory = dialogFactory;
      this.analytics = analytics;
      this.iab = iab;
      this.batchOpt = batchOpt;
      this.selectedWorld = selectedWorld;
      this.useParentalGate = useParentalGate;
      loadLORVARELConfigAt = gameConfig.init.initLORVARELConfigAtNthLevelLoad;
      loadLORVARELAdsAt = gameConfig.init.initLORVARELAdsAtNthLevelLoad;
      this.dialogFactory = dialogFactory;

      // With exactly one world, the Start button skips world select and goes straight to car
      // select (see onStartClickChangeScreen).
      singleLevelPack = wModels.Length == 1;

      // A null argument becomes an empty array, so screens.init always gets a sequence.
      additionalScreens = additionalScreens ?? ImmutableArray<Screen>.Empty;
      screens.init(additionalScreens);

      sc = new ScreenController(screens, selectedWorld, analytics, gameConfig);
      
      screens.start.init(rateUs, lorvarelConfig.future, gameData.logoUiPrefab);
      screens.settings.init(batchOpt, iab);
      rateUs.init(lorvarelConfig.future, gameConfig, dialogFactory.pool);

      // Read before any screenChanged call changes the mask, so screens without a background can
      // restore the camera's own mask.
      defaultCullingMask = screens.play.camera.cullingMask;
    }

    /// <summary>
    /// Must be called once after the constructor. screenChanged uses backButton and settingsButton,
    /// which are created here, so the active-screen subscription is added last.
    /// </summary>
    public virtual void init() {
      screens.worldSelect.init(wModels);
      screens.parentalGate.firstInit(sc, dialogFactory);

      backButton = gameData.gamePrefabs.backButton.clone(parent: additionalButtonsPanel);
      backButton.uiClick().subscribe(_ => {
        analytics.buttonEvent("Back");
        sc.back();
      });

      screens.start.startImage.sprite = wModels[0].binding.playIcon;


      screens.start.start.onClick.subscribe(_ => {
        analytics.buttonEvent("Start");
        sc.changeScreen(onStartClickChangeScreen);
      });

      screens.carSelect.carClick.subscribe(car => {
        selectedCar = car;
        string action;
        // An unlocked car goes to level select. A locked car opens the unlock screen only if that
        // screen has active buttons; otherwise nothing changes except the analytics event.
        if (car.isUnlocked.value) {
          action = "Selected";

          sc.changeScreen(screens.levelSelect);
        }
        else {
          action = "SelectedLocked";
          if (screens.carUnlock.hasActiveButtons) {
            // tap sets the car's price on the unlock screen and then passes that same screen to
            // changeScreen.
            sc.changeScreen(screens.carUnlock.tap(a => a.setItemPrice(car.purchaseInfo)));
          }
        }

        carGAEvent(action);
      });
      screens.worldSelect.worldClick.subscribe(w => {
        // Clicks arriving while world select is not the active screen are ignored.
        if (sc.active.value != screens.worldSelect) return;
        // The world is stored even when it is locked, so the unlock screen and worldGAEvent both
        // refer to the clicked world.
        selectedWorld.value = w;
        if (w.isUnlocked || w.isUnlockedTimed) {
          worldGAEvent("Selected");
          sc.changeScreen(onWorldSelectClickChangeScreen);
        } else {
          worldGAEvent("Selected Locked");
          if (screens.worldUnlock.hasActiveButtons) {
            sc.changeScreen(screens.worldUnlock);
          }
          else {
            dialogFactory.createShortInfo(
              "No connection to the Internet", "Close", ModalDialog.ButtonColor.ORANGE, 200f, null
            );
          }
        }
      });

      // Both kinds of buy-all button start hidden.
      buyAllSetActive(false, false, buyWholeGameScreens, screens);

      sc.active.changes().subscribe(t => {
        // A "Back" level event is logged when the change pair holds a PlayScreen first and a
        // LevelFinishedScreenForwarder second.
        if (t._1 is PlayScreen && t._2 is LevelFinishedScreenForwarder) {
          levelEvent("Back");
        }
      });

      screens.levelSelect.levelClick.subscribe(level => {
        // A level the world cannot play leaves the selection and the loading state unchanged.
        if (!selectedWorld.value.canPlayLevel(level)) return;
        selectedLevelNumber = level;
        loadSelectedLevel();
      });

      // Shared by the handler below: only the first controller event in a frame is handled, and
      // later events in the same frame are dropped without logging.
      var lastScreenEventFrame = int.MinValue;
      sc.eventStream.subscribe(e => {
        if (lastScreenEventFrame == Time.frameCount) return;
        lastScreenEventFrame = Time.frameCount;

        if (Log.isDebug) Log.rdebug($"Screen Controller event: {e}");
        // Events that are not buttons, and buttons that handleScreenEventButton returns false for,
        // are logged as errors.
        var handled =
          e is ScreenEventButton eButton
          && handleScreenEventButton(eButton);
        if (!handled) Log.error($"Unhandled screen event: {e}");
      });

      screens.play.finished.subscribe(data => {
        levelEvent(data.won ? "Won" : "Lost");

        onLevelCompleted(data);

        // If the world lost both its unlocked and timed-unlocked status during play, the player is
        // sent back to world select, then to the unlock screen, with a dialog; otherwise the
        // level-finished screen is shown.
        if (!selectedWorld.value.isUnlocked && !selectedWorld.value.isUnlockedTimed) {
          levelEvent("Time Over");
          sc.backTo(screens.worldSelect);
          sc.changeScreen(screens.worldUnlock);
          dialogFactory.createShortInfo("Time over", "Close", ModalDialog.ButtonColor.ORANGE, 200f, null);
        }
        else {
          sc.changeScreen(screens.levelFinished);
        }
      });

      bannerIsShowing = false;

      // Right side
      settingsButton =
        gameData.gamePrefabs.settingsButton.clone(parent: additionalButtonsPanel);
      settingsButton.uiClick()
        .subscribe(_ => sc.changeScreen(screens.settings));

      screens.settings.close.onClick.subscribe(_ => {
        analytics.buttonEvent("Close Settings");
        sc.back();
      });

      screens.levelFinished.showInterstitial.subscribe(_ => {
        // Will show interstitial out of frequency, I don't care.
        adsPart.ads.value.each(ads => ads.showInterstitial());
        rateUs.show(false);
      });

      screens.settings.redeemCode.onClick.subscribe(_ => {
        analytics.buttonEvent("Batch redeem");

        // Without Batch only an error is logged; with it, the text in the redeem field is
        // submitted.
        batchOpt.voidFold(
          () => Log.error("Batch not initialized"),
          batch => batch.redeemCode(screens.settings.redeemField.text)
        );
      });

      sc.active.subscribe(screenChanged);
    }

    protected virtual void screenChanged([NotNull] Screen s) {
      // Returning to Start always resets the selected world to the first world.
      if (s is StartScreen) selectedWorld.value = wModels[0];
      
      adsPart.ads.value.each(ads => {
        var showBanner = isScreenNameInList(s, adsPart.showBannerScreens);
        if (!showBanner) {
          ads.hideBanner();
          bannerIsShowing = false;
        } else {
          // showBanner is called again only if no banner is currently showing, or if the ads part
          // asks for a refresh on every change.
          if (!bannerIsShowing || adsPart.alwaysRefreshBanner)
            bannerIsShowing = ads.showBanner();
        }
        
        var showOfferwallButton = isScreenNameInList(s, adsPart.showOfferwallScreens);
        // The nested option is flattened. Each offerwall then either toggles the offerwall
        // button's GameObject or enables or disables its SDK, depending on which side of fns it
        // holds.
        ads.offerwall.value
          .flatMap(a => a)
          .each(ow => {
            ow.fns.voidFold(
              _ => adsPart.offerwall.gameObject.SetActive(showOfferwallButton),
              sdk => sdk.setEnabled(showOfferwallButton)
            );
          });
      });
      // Rate-us stays visible only on the level-finished forwarder screen.
      if (!(s is LevelFinishedScreenForwarder)) rateUs.hide();
      
      // With no ads instance, suicided defaults to false, so the no-ads offer stays allowed.
      var suicided =
        adsPart.ads.value.map(ads => ads.suicided).getOrElse(false);
      adsPart.canShowNoAds.value = !suicided;

      settingsButton.gameObject.SetActive(s is StartScreen);

      menuTerrain.gameObject.SetActive(s.useBackground);
      if (s.useBackground) {
        screens.play.camera.transform.position = gameData.gamePrefabs.menuCameraPosition;
      }
      // Background screens render only the Menu layer, using the fixed menu camera position above;
      // other screens get back the mask read at construction.
      screens.play.camera.cullingMask = s.useBackground ? menuCullingMask : defaultCullingMask;
      
      // This reset is what allows loadLevel again after leaving the play screen.
      if (!(s is PlayScreen)) loadState = LoadState.MENU;

      backButton.gameObject.SetActive(! hideBackButton(s));
    }

    protected virtual void onLevelCompleted(LevelCompletedData data) {
      // The world records the result first, and its return value is passed to the level-finished
      // screen with no currency.
      var advancedResult = selectedWorld.value.levelCompleted(selectedLevelNumber, data);
      screens.levelFinished.refresh(
        selectedLevelNumber, data, advancedResult, Option<GlobalCurrency>.None
      );
    }

    protected virtual bool hideBackButton([NotNull] Screen s) => s is StartScreen;
    
    protected virtual bool handleScreenEventButton([NotNull] ScreenEventButton eButton) {
      switch (eButton.button) {
        case ScreenEventButton.ButtonType.Restart:
          // Rewinding first moves the active screen off the play screen, which lets screenChanged
          // return loadState to MENU so the reload is not refused.
          sc.backTo(screens.levelSelect);
          loadSelectedLevel();
          return true;
        case ScreenEventButton.ButtonType.Home:
          sc.backTo(screens.levelSelect);
          return true;
        case ScreenEventButton.ButtonType.CarSelect:
          sc.backTo(screens.carSelect);
          return true;
        case ScreenEventButton.ButtonType.NextLevel:
          // For example, with 10 levels and level 10 selected, the controller goes back instead of
          // trying to load level 11.
          if (selectedLevelNumber.value >= selectedWorld.value.binding.numberOfLevels)
            // Most likely pressed next level in multiplayer parent screen.
            sc.back();
          else nextLevel();
          return true;
        case ScreenEventButton.ButtonType.Back:
          sc.back();
          return true;
        default:
          return false;
      }
    }
    protected virtual Screen onStartClickChangeScreen =>
      singleLevelPack ? screens.carSelect : screens.worldSelect;

    public virtual Screen onWorldSelectClickChangeScreen => screens.carSelect;

    protected virtual Option<CarSprites> selectedCarSprites => selectedCar.prefab.some();

    protected virtual void nextLevel() {
      selectedLevelNumber = selectedLevelNumber.next;
      loadSelectedLevel();
    }

    /// <summary>
    /// Returns false when loadLevel refuses because of the state, and in that case no "Started"
    /// event is logged.
    /// </summary>
    protected virtual bool loadSelectedLevel() {
      var result = loadLevel(
        selectedLevelNumber, selectedWorld.value,
        carPhysics, selectedCarSprites,
        screens
      );

      if (result) levelEvent("Started");

      return result;
    }

    void levelEvent(string action) {
      analytics.client.Event(
        new GAEvent(
          "Level-v2", action, selectedWorld.value.getLevelLabel(selectedLevelNumber)
        )
      );
    }

    /// <summary>
    /// The first flag sets the buy-all content on every listed screen; world select's buy-all
    /// button has its own flag.
    /// </summary>
    public void buyAllSetActive(
      bool active, bool worldSelectActive, ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens,
      ScreensBinding screens
    ) {
      foreach (var screenPromo in buyWholeGameScreens)
        screenPromo.buyAllContent.gameObject.SetActive(active);

      screens.worldSelect.buyAll.gameObject.SetActive(worldSelectActive);
    }

    /// <summary>
    /// With no selected car, or a car with no purchase info, the event label is null.
    /// </summary>
    public void carGAEvent(string action) =>
      analytics.client.Event(
        new GAEvent(
          "Car", action, selectedCar?.purchaseInfo?.sku
        )
      );

    public void worldGAEvent(string action) =>
      analytics.client.Event(
        new GAEvent(
          "World", action, selectedWorld.value.binding.prefix
        )
      );

    public void coinGAEvent(string action) =>
      analytics.client.Event(
        new GAEvent("Coins", action, "Buy Coins")
      );

    public void coinGAEvent(string action, string label) =>
      analytics.client.Event(
        new GAEvent("Coins", action, label)
      );

    bool loadLevel(
      LevelNumber level, WorldModel world,
      BaseCar car, Option<CarSprites> carSprites, ScreensBinding screens
    ) {
      if (loadState != LoadState.MENU) {
        if (Log.isInfo) Log.info($"Load level called in wrong state: {loadState}");
        return false;
      }

      loadState = LoadState.LOADING;
      world.levelStarted(level);
      // Gravity is set per world before the scene loads, so the new level starts with that world's
      // value.
      Physics2D.gravity = new Vector2(0, world.binding.gravity);
      screens.loading.gameObject.SetActive(true);

      var sceneName = world.getLevelLabel(level);

      // The handler is declared before it is assigned so the lambda can remove itself, which makes
      // it run for a single level start only.
      Act<Level> loadHandler = null;
      loadHandler = _ => {
        Level.onLevelStart -= loadHandler;
        // levelsLoaded is increased later, so this number includes the current load. For example,
        // with thresholds 1 and 2, the first load tries the config only, the second tries both,
        // and every later load calls tryInit again.
        var loaded = levelsLoaded + 1;
        if (loaded >= loadLORVARELConfigAt) {
          if (Log.isDebug) Log.rdebug($"Trying to init LORVAREL Config at level load {loaded}");
          lorvarelConfig.tryInit();
        }
        if (loaded >= loadLORVARELAdsAt) {
          if (Log.isDebug) Log.rdebug($"Trying to init LORVAREL Ads at level load {loaded}");
          adsPart.subsystem.tryInit();
        }
        loadState = LoadState.PLAYING;
        afterLevelLoad(sceneName, world, car, carSprites, level, screens);
      };
      Level.onLevelStart += loadHandler;
      // Returns true as soon as the load is requested; the play screen is set up later by the
      // handler.
      SceneManager.LoadScene(sceneName);
      return true;
    }

    /// <summary>
    /// True when any type the screen reports appears in the list; a screen with no type never
    /// matches.
    /// </summary>
    protected static bool isScreenNameInList(Screen s, [NotNull] IEnumerable<ScreensEnum> list)
      => s.ScreenType.Exists(type => list.Any(t => t == type));

    void afterLevelLoad(
      string label, WorldModel world,
      BaseCar car, Option<CarSprites> carSprites, LevelId levelId,
      ScreensBinding screens
    ) {
      levelsLoaded += 1;
      screens.loading.gameObject.SetActive(false);
      screens.play.gameObject.SetActive(true);
      GC.Collect();
      // The play screen returned by init becomes active; because it is a PlayScreen, screenChanged
      // leaves loadState at PLAYING.
      sc.changeScreen(screens.play.init(car, carSprites, world.binding, label, levelId));
      
      // Some work needs to be done after world model was configured, but before
      // screen was loaded.
      foreach (var onLevelLoadCallback in world.onLoadCallbacks) onLevelLoadCallback.run();
    }

    /// <summary>
    /// Car physics come from the selected world's binding, not from the selected car.
    /// </summary>
    BaseCar carPhysics => selectedWorld.value.binding.carPhysics;
    protected RectTransform settingsButton;
    protected RectTransform backButton;
  }
}
