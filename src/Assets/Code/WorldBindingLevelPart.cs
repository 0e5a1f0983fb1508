using UnityEngine;

namespace Assets.Code {
  /// <summary>The level scene's side of its world's binding: where the level ends.</summary>
  public class WorldBindingLevelPart : MonoBehaviour {
    public Transform finishLine;
  }
}
