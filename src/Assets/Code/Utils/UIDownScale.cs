using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Code.Utils {
  /// <summary>Shrinks the pressed button a little until it is released.</summary>
  public class UIDownScale : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    [SerializeField] float pressedScale = .9f;

    public void OnPointerDown(PointerEventData eventData) { if (enabled) transform.localScale = Vector3.one * pressedScale; }
    public void OnPointerUp(PointerEventData eventData) { transform.localScale = Vector3.one; }
  }
}
