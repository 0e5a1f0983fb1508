/*
 * Gathers the screens set in the inspector and any extra screens passed to init into allScreens,
 * then deactivates each one so none shows until something else turns it on. Extra screens are
 * first moved under the start screen's parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELGame;
using UnityEngine;

namespace Assets.Code.Screens {
public class ScreensBinding : MonoBehaviour {
  public StartScreen start;
  public CarSelectScreenForwarder carSelect;
  public LevelSelectScreenForwarder levelSelect;
  public WorldSelectScreen worldSelect;
  public Unlock.WorldUnlockScreen worldUnlock;
  public Unlock.CarUnlockScreen carUnlock;
  public NoAdsScreen noAds;
  public PlayScreen play;
  public LevelFinishedScreenForwarder levelFinished;
  public LoadingScreen loading;
  public ParentalGateScreen parentalGate;
  public SettingsScreen settings;
  public GameObject background;

  /// <summary>
  /// Null until init runs; NonSerialized keeps Unity from saving it with the component.
  /// </summary>
  [NonSerialized] public Screen[] allScreens;

  public void init(IEnumerable<Screen> additionalScreens) {
    var l = new List<Screen> { 
      start, carSelect, levelSelect, worldSelect,
      worldUnlock, noAds, play, levelFinished, loading,
      parentalGate, settings, carUnlock
    };
    foreach (var screen in additionalScreens) {
      screen.transform.SetParent(start.transform.parent, false);
      // Each extra screen is placed at index 1, so a later one pushes earlier ones down: adding A
      // then B leaves B at index 1 and A at index 2.
      screen.transform.SetSiblingIndex(1);
      l.Add(screen);
    }
    allScreens = l.ToArray();
    foreach (var screen in allScreens) {
      screen.gameObject.SetActive(false);
    }
  }
}
}
