// Stands in for Unity's UnityEngine.EventSystems: the UI behaviour base and pointer handlers that Engine.click calls.
namespace UnityEngine.EventSystems {
  public abstract class UIBehaviour : MonoBehaviour {
    protected virtual void OnEnable() { }
  }

  public interface IEventSystemHandler { }
  public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
  public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
  public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

  public class BaseEventData { }

  public class PointerEventData : BaseEventData {
    internal PointerEventData() { }
  }
}
