using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code {
  /// <summary>Drives a computer-controlled car full throttle and tells when it passes the finish line.</summary>
  public class CarAutoPlay : MonoBehaviour {
    [SerializeField] Car car;
    [SerializeField] Transform finishLine;

    readonly RxRef<bool> _finished = new RxRef<bool>(false);
    public IRxVal<bool> finished => _finished;

    public void FixedUpdate() {
      if (_finished.value) return;
      car.updatePhysicsInner(true, false, 0);
      if (car.body.transform.position.x >= finishLine.position.x) _finished.value = true;
    }
  }
}
