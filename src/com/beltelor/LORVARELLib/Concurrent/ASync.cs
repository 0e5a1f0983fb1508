using System.Collections;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Concurrent {
  /// <summary>Coroutines and delays that need no MonoBehaviour of the caller's.</summary>
  public static class ASync {
    internal static ASyncBehaviour _behaviour;
    static readonly Subject<bool> _onAppPause = new Subject<bool>();

    /// <summary>The object that runs coroutines for everyone; it lives across scene loads.</summary>
    static ASyncBehaviour behaviour {
      get {
        if (!_behaviour) {
          var go = new GameObject("ASync");
          UnityEngine.Object.DontDestroyOnLoad(go);
          _behaviour = go.AddComponent<ASyncBehaviour>();
        }
        return _behaviour;
      }
    }

    /// <summary>True when the application is paused, false when it resumes.</summary>
    public static IObservable<bool> onAppPause {
      get {
        var unused = behaviour;
        return _onAppPause;
      }
    }

    internal static void appPaused(bool paused) { _onAppPause.push(paused); }

    public static Coroutine StartCoroutine(IEnumerator routine) { return new Coroutine(behaviour, routine); }

    /// <summary>Runs the action after the delay, in game time.</summary>
    public static void WithDelay(float seconds, System.Action action) { WithDelay(seconds, behaviour, action); }

    /// <summary>Like WithDelay, but the delay dies with the owner (destroyed or disabled).</summary>
    public static void WithDelay(float seconds, MonoBehaviour owner, System.Action action) {
      owner.StartCoroutine(delay(seconds, action));
    }

    /// <summary>Counts the delay in physics steps, on a helper added to the game object.</summary>
    public static void WithDelayFixedUpdate(GameObject go, float seconds, System.Action action) {
      var owner = go.GetComponent<ASyncBehaviour>();
      if (!owner) owner = go.AddComponent<ASyncBehaviour>();
      owner.StartCoroutine(fixedDelay(seconds, action));
    }

    static IEnumerator delay(float seconds, System.Action action) {
      yield return new WaitForSeconds(seconds);
      action();
    }

    static IEnumerator fixedDelay(float seconds, System.Action action) {
      for (var waited = 0f; waited < seconds; waited += Time.fixedDeltaTime)
        yield return new WaitForFixedUpdate();
      action();
    }
  }

  class ASyncBehaviour : MonoBehaviour {
    void OnApplicationPause(bool paused) {
      if (this == ASync._behaviour) ASync.appPaused(paused);
    }
  }
}
