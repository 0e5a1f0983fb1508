using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Utils {
  /// <summary>Streams its object's 2D collisions, on enter and on every step they stay.</summary>
  public class Collision2DObs : MonoBehaviour {
    readonly Subject<Collision2D> _collisionEnterStay = new Subject<Collision2D>();
    public IObservable<Collision2D> collisionEnterStay => _collisionEnterStay;

    public void OnCollisionEnter2D(Collision2D col) { _collisionEnterStay.push(col); }
    public void OnCollisionStay2D(Collision2D col) { _collisionEnterStay.push(col); }
  }
}
