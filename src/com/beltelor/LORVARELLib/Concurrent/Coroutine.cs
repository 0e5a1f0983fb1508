using System.Collections;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Concurrent {
  /// <summary>A running coroutine that remembers the behaviour it runs on, so it can be stopped.</summary>
  public class Coroutine {
    readonly MonoBehaviour owner;
    readonly UnityEngine.Coroutine coroutine;

    public Coroutine(MonoBehaviour owner, IEnumerator routine) {
      this.owner = owner;
      coroutine = owner.StartCoroutine(routine);
    }

    public void stop() { if (owner) owner.StopCoroutine(coroutine); }
  }
}
