using UnityEngine;

namespace com.beltelor.LORVARELLib.Components {
  /// <summary>An overlay object that the UI switches on to catch pointer events while it is shown.</summary>
  public class UIEventsHack : MonoBehaviour { }
}
