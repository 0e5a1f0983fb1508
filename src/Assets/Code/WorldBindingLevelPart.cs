using UnityEngine;

namespace Assets.Code {
  /// <summary>The level scene's side of its world's binding.</summary>
  public class WorldBindingLevelPart : MonoBehaviour { }
}
