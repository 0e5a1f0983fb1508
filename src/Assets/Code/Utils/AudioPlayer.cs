using UnityEngine;

namespace Assets.Code.Utils {
  /// <summary>The game's sound player, over the main scene's audio sources.</summary>
  public class AudioPlayer {
    public static AudioPlayer instance { get; private set; }

    readonly AudioBinding binding;

    public AudioPlayer(AudioBinding binding) { this.binding = binding; }

    public static void init(AudioPlayer player) { instance = player; }
  }

  /// <summary>The main scene's audio part.</summary>
  public class AudioBinding : MonoBehaviour { }
}
