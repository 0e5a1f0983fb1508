using Assets.Code.Sounds;
using UnityEngine;

namespace Assets.Code.Firefighters {
  /// <summary>A fire in a level; its sound plays when it is put out.</summary>
  public class FirefighterFire : MonoBehaviour {
    public SoundInfo extinguishedSound;
  }
}
