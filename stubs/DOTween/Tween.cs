// Stands in for DOTween's core: tweens, tweeners and sequences, advanced each frame by a hidden runner object.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace DG.Tweening {
  public delegate void TweenCallback();

  /// <summary>
  /// Only three eases exist in this stub, while DOTween defines many more.
  /// </summary>
  public enum Ease { Linear, InQuad, InQuint }

  public abstract class Tween {
    internal float duration, position;
    internal bool playing = true, backwards, autoKill = true, independentUpdate, killed, complete;
    /// <summary>
    /// Tweens start with Linear easing here, whereas DOTween's default ease is OutQuad.
    /// </summary>
    internal Ease ease = Ease.Linear;
    internal TweenCallback onComplete;

    // Renders the state at `to` (coming from `from`); `fire` is false for a silent rewind.
    internal abstract void render(float from, float to, bool fire);

    internal void advance(float dt) { if (playing && !killed) goTo(position + (backwards ? -dt : dt)); }

    internal void goTo(float to) {
      if (killed) return;
      var from = position;
      position = Mathf.Clamp(to, 0, duration);
      render(from, position, true);
      if (killed) return;
      if (position < duration) {
        complete = false;
        if (backwards && position <= 0) playing = false;
      } else if (!backwards) {
        playing = false;
        if (complete) return;
        complete = true;
        onComplete?.Invoke();
        if (autoKill) kill();
      }
    }

    internal void rewind() {
      if (killed) return;
      render(position, 0, false);
      position = 0;
      complete = playing = backwards = false;
    }

    internal void kill() {
      killed = true;
      playing = false;
      DOTween.active.Remove(this);
    }

    internal static float eased(Ease ease, float t) {
      switch (ease) {
        case Ease.InQuad: return t * t;
        case Ease.InQuint: return t * t * t * t * t;
        default: return t;
      }
    }
  }

  public abstract class Tweener : Tween {
    internal bool started, startSet;

    public abstract Tweener ChangeStartValue(object newStart, float newDuration = -1);
    internal abstract void from();
  }

  // A tweener of one value of `target`, read and written through get/set.
  sealed class Core<T> : Tweener {
    readonly Object target;
    readonly Func<T> get;
    readonly Action<T> set;
    readonly Func<T, T, float, T> lerp;
    T start, end;

    internal Core(Object target, Func<T> get, Action<T> set, Func<T, T, float, T> lerp, T end, float duration) {
      (this.target, this.get, this.set, this.lerp, this.end, this.duration) = (target, get, set, lerp, end, duration);
    }

    public override Tweener ChangeStartValue(object newStart, float newDuration = -1) {
      start = (T) newStart;
      startSet = true;
      if (newDuration > 0) duration = newDuration;
      return this;
    }

    internal override void from() {
      var now = get();
      start = end;
      end = now;
      startSet = started = true;
      set(start);
    }

    internal override void render(float from, float to, bool fire) {
      if (!target) { kill(); return; }
      if (!started) {
        if (!fire) return;
        started = true;
        if (!startSet) start = get();
      }
      set(lerp(start, end, duration > 0 ? eased(ease, to / duration) : 1));
    }
  }

  public sealed class Sequence : Tween {
    class Item {
      internal float at;
      internal Tween tween;
      internal TweenCallback callback;
      internal bool done;
    }

    readonly List<Item> items = new List<Item>();

    internal Sequence insert(float at, Tween tween, TweenCallback callback) {
      if (tween != null) DOTween.active.Remove(tween);
      items.Add(new Item {at = at, tween = tween, callback = callback});
      duration = Math.Max(duration, at + (tween?.duration ?? 0));
      return this;
    }

    // Sequences only play forwards: each step starts the tweens and fires the callbacks it reaches.
    internal override void render(float from, float to, bool fire) {
      if (!fire) {
        for (var i = items.Count - 1; i >= 0; i--) {
          items[i].done = false;
          items[i].tween?.render(from - items[i].at, 0, false);
        }
        return;
      }
      foreach (var item in items.ToArray()) {
        if (killed) return;
        if (item.done || to < item.at) continue;
        if (item.tween == null) {
          item.done = true;
          item.callback();
          continue;
        }
        var local = Math.Min(to - item.at, item.tween.duration);
        item.tween.render(Math.Max(0, from - item.at), local, true);
        item.done = local >= item.tween.duration;
      }
    }
  }

  public static class DOTween {
    internal static readonly List<Tween> active = new List<Tween>();
    static GameObject runner;

    public static Sequence Sequence() { return add(new Sequence()); }

    // Tweens play from the next runner update on. After Engine.reset() destroyed the runner, the
    // tweens of the old objects are dropped.
    internal static T add<T>(T tween) where T : Tween {
      if (!runner) {
        if (!ReferenceEquals(runner, null)) active.Clear();
        Engine.buildIn(SceneManager.active, () => runner = new GameObject("[DOTween]", typeof(Runner)));
        Object.DontDestroyOnLoad(runner);
      }
      active.Add(tween);
      return tween;
    }

    class Runner : MonoBehaviour {
      float lastFrame = -1;

      void Update() {
        var now = Time.realtimeSinceStartup;
        var real = lastFrame < 0 ? 0 : Math.Min(now - lastFrame, 1 / 3f);
        lastFrame = now;
        var scaled = Time.deltaTime;
        var unscaled = Time.timeScale > 0 ? scaled / Time.timeScale : real;
        foreach (var t in active.ToArray()) t.advance(t.independentUpdate ? unscaled : scaled);
      }
    }
  }
}
