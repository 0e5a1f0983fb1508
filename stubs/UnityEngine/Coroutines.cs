// Stands in for Unity's coroutines and yield instructions, resumed by the frame loop (Engine).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
  public class YieldInstruction { }

  public sealed class Coroutine : YieldInstruction {
    internal readonly MonoBehaviour owner;
    internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
    internal object wait;
    internal float until;
    internal int frame;
    internal bool stopped, done;

    internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
  }

  public sealed class WaitForSeconds : YieldInstruction {
    internal readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
  }

  public sealed class WaitForFixedUpdate : YieldInstruction { }

  // Runs as a nested iterator: waits while keepWaiting holds.
  public abstract class CustomYieldInstruction : IEnumerator {
    public abstract bool keepWaiting { get; }
    public object Current { get { return null; } }
    public bool MoveNext() { return keepWaiting; }
    public void Reset() { }
  }

  public class AsyncOperation : YieldInstruction {
    public bool isDone { get; internal set; }
    public float progress { get; internal set; }
    public bool allowSceneActivation { get; set; } = true;
  }

  internal static class Coroutines {
    internal const int FIXED = 0, UPDATE = 1;
    internal static readonly List<Coroutine> running = new List<Coroutine>();

    internal static Coroutine start(MonoBehaviour owner, IEnumerator routine) {
      var c = new Coroutine(owner, routine);
      advance(c);
      if (!c.done) running.Add(c);
      return c;
    }

    internal static void stopAll(Component owner) {
      foreach (var c in running) if (c.owner == (object) owner) c.stopped = true;
    }

    internal static void resume(int phase) {
      foreach (var c in running.ToArray()) {
        if (c.done) continue;
        if (c.stopped || !Engine.isLive(c.owner ? c.owner.gameObject : null)) c.done = true;
        else if (ready(c, phase)) advance(c);
      }
      running.RemoveAll(c => c.done);
    }

    static bool ready(Coroutine c, int phase) {
      if (c.wait is WaitForFixedUpdate) return phase == FIXED;
      if (phase != UPDATE) return false;
      switch (c.wait) {
        case WaitForSeconds _: return Time.time >= c.until;
        case Coroutine other: return other.done || other.stopped;
        case AsyncOperation op: return op.isDone;
        default: return Time.frameCount > c.frame;
      }
    }

    static void advance(Coroutine c) {
      while (!c.stopped) {
        var top = c.stack.Peek();
        bool moved;
        try { moved = top.MoveNext(); }
        catch (Exception e) { Debug.LogException(e); break; }
        if (!moved) {
          c.stack.Pop();
          if (c.stack.Count == 0) break;
          continue;
        }
        if (top.Current is IEnumerator nested) { c.stack.Push(nested); continue; }
        c.wait = top.Current;
        c.frame = Time.frameCount;
        if (c.wait is WaitForSeconds w) c.until = Time.time + w.seconds;
        return;
      }
      c.done = true;
    }
  }
}
