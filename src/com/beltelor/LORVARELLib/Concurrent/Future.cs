/*
 * A future and its timing helpers. A Future starts pending and is completed once through
 * tryComplete, normally by its Promise; listeners added before that are queued and run on
 * completion, later ones run at once. map and flatMap chain new futures through onComplete.
 * firstOf races several futures, and timeout races one against a Unity coroutine measuring real
 * time.
 */
using System.Collections;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Concurrent {
  /// <summary>A value that arrives later, at most once, through its Promise.</summary>
  public sealed class Future<A> {
    /// <summary>A future that never completes: its callbacks are dropped.</summary>
    public static Future<A> unfulfilled { get; } = new Future<A>(true);

    /// <summary>
    /// The promise is handed out to complete the new future; the future itself has no public way to
    /// complete.
    /// </summary>
    public static Future<A> async(out Promise<A> promise) {
      var future = new Future<A>(false);
      promise = new Promise<A>(future);
      return future;
    }

    public static Future<A> async(Act<Promise<A>> body) {
      Promise<A> promise;
      var future = async(out promise);
      body(promise);
      return future;
    }

    public static Future<A> async(Act<Promise<A>, Future<A>> body) {
      Promise<A> promise;
      var future = async(out promise);
      body(promise, future);
      return future;
    }

    readonly bool neverCompletes;
    Option<A> _value;
    List<Act<A>> listeners;

    Future(bool neverCompletes) { this.neverCompletes = neverCompletes; }
    internal Future(A value) { _value = new Option<A>(value); }

    public Option<A> value => _value;
    public bool isCompleted => _value.isSome;

    /// <summary>Runs at once when already completed, else when the value arrives.</summary>
    public void onComplete(Act<A> f) {
      // A never-completing future keeps no listeners, so it holds no callbacks alive.
      if (_value.isSome) f(_value.get);
      else if (!neverCompletes) (listeners ?? (listeners = new List<Act<A>>())).Add(f);
    }

    internal bool tryComplete(A a) {
      // A second completion is refused with false and the first value stays.
      if (_value.isSome) return false;
      _value = new Option<A>(a);
      var toRun = listeners;
      // The list is detached before the callbacks run and dropped afterwards; a callback added
      // during the run sees the value and runs at once.
      listeners = null;
      if (toRun != null) foreach (var f in toRun) f(a);
      return true;
    }

    public Future<B> map<B>(Fn<A, B> f) {
      if (neverCompletes) return Future<B>.unfulfilled;
      if (_value.isSome) return new Future<B>(f(_value.get));
      return Future<B>.async(p => onComplete(a => p.complete(f(a))));
    }

    public Future<B> flatMap<B>(Fn<A, Future<B>> f) {
      if (neverCompletes) return Future<B>.unfulfilled;
      if (_value.isSome) return f(_value.get);
      return Future<B>.async(p => onComplete(a => f(a).onComplete(p.complete)));
    }

    public override string ToString() {
      return _value.isSome ? $"Future.Completed({_value.get})"
        : neverCompletes ? "Future.Unfulfilled" : "Future.Pending";
    }
  }

  public static class Future {
    public static Future<A> successful<A>(A a) { return new Future<A>(a); }
    public static Future<A> unfulfilled<A>() { return Future<A>.unfulfilled; }
    public static Future<A> async<A>(Act<Promise<A>> body) { return Future<A>.async(body); }
    public static Future<A> a<A>(Act<Promise<A>> body) { return Future<A>.async(body); }

    /// <summary>Completes with whichever future completes first.</summary>
    public static Future<A> firstOf<A>(params Future<A>[] futures) {
      return Future<A>.async(p => {
        // tryComplete lets only the first finisher win; later completions are ignored, and with no
        // futures the result stays pending.
        foreach (var f in futures) f.onComplete(a => p.tryComplete(a));
      });
    }

    /// <summary>
    /// The future's value as a Right, or, when it has not come within the seconds (real time), a
    /// Left with the time waited.
    /// </summary>
    public static Future<Either<Duration, A>> timeout<A>(this Future<A> future, float seconds) {
      if (future.isCompleted) return successful(Either<Duration, A>.Right(future.value.get));
      var start = Time.realtimeSinceStartup;
      return Future<Either<Duration, A>>.async(p => {
        // The coroutine checks real time every frame, so Time.timeScale doesn't stretch it; the
        // Left holds the time really waited, e.g. 2030ms for a 2s timeout.
        var timer = ASync.StartCoroutine(realtimeDelay(start + seconds, () => p.tryComplete(
          Either<Duration, A>.Left(Duration.fromSeconds(Time.realtimeSinceStartup - start))
        )));
        future.onComplete(a => {
          // Stopping the timer when the value arrives keeps it from firing; tryComplete also makes
          // any race between the two harmless.
          timer.stop();
          p.tryComplete(Either<Duration, A>.Right(a));
        });
      });
    }

    static IEnumerator realtimeDelay(float until, Act action) {
      while (Time.realtimeSinceStartup < until) yield return null;
      action();
    }
  }
}
