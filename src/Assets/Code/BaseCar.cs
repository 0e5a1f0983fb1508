using UnityEngine;

namespace Assets.Code {
  /// <summary>A world's car physics, handed to the play screen when a level starts.</summary>
  public class BaseCar : MonoBehaviour { }
}
