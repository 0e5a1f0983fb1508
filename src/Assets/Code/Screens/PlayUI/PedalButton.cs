using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Code.Screens.PlayUI {
  /// <summary>A button that counts as pressed while a pointer holds it down.</summary>
  public class PedalButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    public bool pressed { get; private set; }

    // A button that goes away (the screen changed under the finger) is no longer held.
    void OnDisable() { pressed = false; }

    public void OnPointerDown(PointerEventData eventData) { pressed = true; }
    public void OnPointerUp(PointerEventData eventData) { pressed = false; }
  }
}
