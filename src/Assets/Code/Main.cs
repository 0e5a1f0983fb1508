/*
 * Scene root that holds references to screens, audio, panels and other bindings. Awake hands the
 * age question binding to the ad network code. It then groups screens by role into immutable
 * arrays: unlock screens, unlock screens with ads, and screens offering the whole-game purchase.
 * It starts the main-thread helper and testing shortcuts, and only in the editor it adds a
 * performance test object. Read the arrays only after Awake has run.
 */
using System.Collections.Immutable;
using Assets.Code.GameType;
using Assets.Code.Performance;
using Assets.Code.Screens;
using Assets.Code.Screens.Unlock;
using Assets.Code.Utils;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Threads;
using UnityEngine;

namespace Assets.Code {
  public class Main : MonoBehaviour, IMB_Awake {
    public const bool useInterpolation = true;
    
    public DataForGameType gameData;
    public ScreensBinding screens;
    public RateUs rateUs;
    public RectTransform additionalButtonsPanel;
    public SpriteRenderer background;
    public UIClickForwarder noAds;
    public OfferwallButton offerwall;
    public Ferr2DT_PathTerrain menuTerrain;
    public AudioSource backgroundAudio;
    public AudioBinding audioBinding;
    public GameObject splashGo;
    public GameObject smokeGo;
    public RectTransform canvasForeground;
    public AgeQuestionBinding ageQuestionBinding;

    public ImmutableArray<ItemUnlockScreen> unlockScreens { get; private set; }
    public ImmutableArray<ItemUnlockScreenWithAds> unlockScreensWithAds { get; private set; }
    public ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens { get; private set; }

    public void Awake() {
      AgeQuestionAdNet.prefab = F.opt(ageQuestionBinding);
      unlockScreens = ImmutableArray.Create<ItemUnlockScreen>(screens.worldUnlock, screens.carUnlock, screens.noAds);
      // Only the world unlock screen is listed as having ads.
      unlockScreensWithAds = ImmutableArray.Create<ItemUnlockScreenWithAds>(screens.worldUnlock);
      buyWholeGameScreens = ImmutableArray.Create<IHasBuyWholeGameButton>(screens.worldSelect, screens.worldUnlock, screens.carUnlock, screens.noAds);
      OnMainThread.init();
      TestingShortcuts.init();

      if (UnityEngine.Application.isEditor) {
        new GameObject("Performance").AddComponent<PerformanceTest>();
      }
    }
  }
}
