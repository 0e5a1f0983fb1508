using System.Collections.Generic;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Threads {
  /// <summary>Hands actions from any thread to the main thread, which runs them on its next frame.</summary>
  public static class OnMainThread {
    static readonly Queue<System.Action> actions = new Queue<System.Action>();
    static OnMainThreadBehaviour behaviour;

    /// <summary>Call on the main thread before run.</summary>
    public static void init() {
      if (behaviour) return;
      var go = new GameObject("OnMainThread");
      Object.DontDestroyOnLoad(go);
      behaviour = go.AddComponent<OnMainThreadBehaviour>();
    }

    public static void run(System.Action action) {
      lock (actions) actions.Enqueue(action);
    }

    internal static void runQueued() {
      System.Action[] toRun;
      lock (actions) {
        toRun = actions.ToArray();
        actions.Clear();
      }
      foreach (var action in toRun) action();
    }
  }

  class OnMainThreadBehaviour : MonoBehaviour {
    void Update() { OnMainThread.runQueued(); }
  }
}
