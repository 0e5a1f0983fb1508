// Stands in for Unity's audio: sources keep their play state and volume; nothing is heard.
using UnityEngine.Audio;

namespace UnityEngine {
  public class AudioClip : Object { }

  public static class AudioListener {
    public static float volume { get; set; } = 1;
  }

  public class AudioSource : Behaviour {
    [field: SerializeField] public AudioMixerGroup outputAudioMixerGroup { get; set; }
    [field: SerializeField] public AudioClip clip { get; set; }
    [field: SerializeField] public float volume { get; set; } = 1;
    public bool isPlaying { get; private set; }

    public void Play() { isPlaying = true; }
    public void Stop() { isPlaying = false; }
  }
}

namespace UnityEngine.Audio {
  public class AudioMixerGroup : Object { }
}
