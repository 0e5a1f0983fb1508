using UnityEngine;

namespace Assets.Code.Sounds {
  /// <summary>A sound effect in the scene, played through its audio source.</summary>
  public class SoundInfo : MonoBehaviour {
    public AudioSource source;

    public void play() { source.Play(); }
  }
}
