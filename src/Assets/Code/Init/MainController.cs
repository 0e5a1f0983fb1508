using System.Collections;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.GoogleAnalytics;
using UnityEngine;

namespace Assets.Code.Init {
  public class MainController {}

  /// <summary>
  /// Shared start-up sequence for all game editions; each edition supplies its own ads, screens and
  /// purchases parts through the factory arguments.
  /// </summary>
  public class MainController<AdsPart, ScreensPart, PurchasesPart> : MainController
    where AdsPart : AdsInitPart
    where ScreensPart : ScreensInitPart
    where PurchasesPart : PurchasesInitPart {

    public delegate ScreensPart CreateScreensPart(
      Analytics analytics,
      IRxRef<WorldModel> selectedWorld,
      AdsPart ads
    );

    public delegate PurchasesPart CreatePurchasesPart(
      ScreensPart screensPart, Analytics analytics
    );

    /// <summary>
    /// Runs as a coroutine in four reported stages: ads, screens, purchases, then world bindings
    /// and the first screen. Each stage yields one frame before its work, so the stage start can be
    /// reported and drawn before the heavy init runs.
    /// </summary>
    protected static IEnumerator init(
      StageReporting<InitStageName> stageReporting,
      DataForGameType gameData,
      ScreensBinding screensBinding,
      SpriteRenderer background, Ferr2DT_PathTerrain menuTerrain,
      AudioSource backgroundAudio, ModelsInitPart modelsInitPart,
      IGAClient gaAnalytics,
      Fn<Analytics, AdsPart> createAdsPart,
      CreateScreensPart createScreensPart,
      CreatePurchasesPart createPurchasesPart
    ) {
      // The first world model starts selected, so wModels must not be empty.
      var selectedWorld = RxRef.a(modelsInitPart.wModels[0]);
      var analytics = new Analytics(gaAnalytics);

      stageReporting.start(InitStageName.MainInitAds);
      yield return null;
      var ads = createAdsPart(analytics);
      ads.init();
      stageReporting.finish(InitStageName.MainInitAds);

      stageReporting.start(InitStageName.MainInitScreens);
      yield return null;
      // Screens take the ads part, so ads must be built first.
      var screensPart = createScreensPart(analytics, selectedWorld, ads);
      screensPart.init();
      stageReporting.finish(InitStageName.MainInitScreens);

      stageReporting.start(InitStageName.MainInitPurchases);
      yield return null;
      // Purchases take the screens part, so they must come after screens.
      createPurchasesPart(screensPart, analytics).init();
      stageReporting.finish(InitStageName.MainInitPurchases);

      stageReporting.start(InitStageName.MainInitRest);
      yield return null;

      // Change display world on world change
      selectedWorld.subscribe(w => background.sprite = w.binding.background);
      selectedWorld.subscribe(w => menuTerrain.TerrainMaterial = w.binding.terrain);
      // The mixer group always follows the world; the clip and volume are only replaced when the
      // edition has its own background audio.
      selectedWorld.subscribe(
        w => {
          backgroundAudio.outputAudioMixerGroup = w.binding.backgroundAudioGroup;
          if (gameData.backgroundAudio) {
            backgroundAudio.clip = gameData.backgroundAudio;
            backgroundAudio.volume = gameData.backgroundAudioVolume;
          }
        }
      );

      Settings.musicEnabled.subscribe(
        on => {
          if (on) backgroundAudio.Play();
          else backgroundAudio.Stop();
        }
      );

      // Showing the start screen comes last, after all parts and world bindings exist.
      screensPart.sc.changeScreen(screensBinding.start);

      stageReporting.finish(InitStageName.MainInitRest);
    }
  }
}
