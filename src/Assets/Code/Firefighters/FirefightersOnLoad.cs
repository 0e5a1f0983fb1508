/*
 * On level load, run finds every FirefighterFire in the scene and gives this component's
 * extinguishedSound to each fire that has no sound set, leaving any sound already assigned
 * untouched.
 */
using Assets.Code.Models;
using Assets.Code.Sounds;
using UnityEngine;

namespace Assets.Code.Firefighters {
  public class FirefightersOnLoad : MonoBehaviour, IOnLevelLoad {
    public SoundInfo extinguishedSound;

    public void run() {
      var firefighterFires = FindObjectsOfType<FirefighterFire>();
      foreach (var fire in firefighterFires) {
        if (!fire.extinguishedSound) {
          fire.extinguishedSound = extinguishedSound;
        }
      }
    }
  }
}
