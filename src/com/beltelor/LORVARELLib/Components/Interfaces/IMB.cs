/*
 * Interfaces each naming one Unity MonoBehaviour message, so a class can declare which it
 * implements.
 */
namespace com.beltelor.LORVARELLib.Components.Interfaces {
  public interface IMB_Awake { void Awake(); }
  public interface IMB_Start { void Start(); }
  public interface IMB_Update { void Update(); }
  public interface IMB_OnEnable { void OnEnable(); }
  public interface IMB_OnValidate { void OnValidate(); }
}
