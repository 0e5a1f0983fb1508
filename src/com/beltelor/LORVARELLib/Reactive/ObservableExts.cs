/*
 * Extension operators that build new sources which subscribe to their inputs only when they are
 * themselves subscribed. The IObservable operators wrap their input in an AnonObservable. The
 * IRxVal operators build an RxVal from a function that reads the current value and a subscribe
 * function, so reading value recomputes it from the inputs each time. Unsubscribing from a derived
 * source unsubscribes every input subscription it made.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Reactive {
  public static class ObservableExts {
    /// <summary>The handler also gets its own subscription, so it can unsubscribe itself.</summary>
    public static ISubscription subscribe<A>(this IObservable<A> obs, Act<A, ISubscription> onEvent) {
      ISubscription inner = null;
      var subscription = new Subscription(() => inner?.unsubscribe());
      // If the handler unsubscribes while inner is still null, the removal lambda does nothing, so
      // this guard keeps later events out until the check below cancels inner.
      inner = obs.subscribe(a => { if (subscription.isSubscribed) onEvent(a, subscription); });
      // The handler may have unsubscribed during subscribe, before inner was known.
      if (!subscription.isSubscribed) inner.unsubscribe();
      return subscription;
    }

    public static IObservable<B> map<A, B>(this IObservable<A> obs, Fn<A, B> mapper) {
      return new AnonObservable<B>(onEvent => obs.subscribe(a => onEvent(mapper(a))));
    }

    /// <summary>The events of both observables.</summary>
    public static IObservable<A> join<A>(this IObservable<A> obs, IObservable<A> other) {
      return new AnonObservable<A>(onEvent => {
        var s1 = obs.subscribe(onEvent);
        var s2 = other.subscribe(onEvent);
        return new Subscription(() => { s1.unsubscribe(); s2.unsubscribe(); });
      });
    }

    /// <summary>Completes with the first event sent after this call.</summary>
    public static Future<A> toFuture<A>(this IObservable<A> obs) {
      // Unsubscribing before completing means only the first event reaches the promise.
      return Future<A>.async(p => obs.subscribe((a, sub) => {
        sub.unsubscribe();
        p.complete(a);
      }));
    }

    public static IRxVal<B> map<A, B>(this IRxVal<A> rx, Fn<A, B> mapper) {
      return new RxVal<B>(() => mapper(rx.value), onEvent => rx.subscribe(a => onEvent(mapper(a))));
    }

    public static IRxVal<Tpl<A, B, C>> zip<A, B, C>(this IRxVal<A> rx, IRxVal<B> rx2, IRxVal<C> rx3) {
      Fn<Tpl<A, B, C>> current = () => new Tpl<A, B, C>(rx.value, rx2.value, rx3.value);
      return new RxVal<Tpl<A, B, C>>(current, onEvent => {
        // When any one input fires, the tuple of all three current values is sent, so each input
        // event gives exactly one tuple.
        var s1 = rx.subscribe(_ => onEvent(current()));
        var s2 = rx2.subscribe(_ => onEvent(current()));
        var s3 = rx3.subscribe(_ => onEvent(current()));
        return new Subscription(() => { s1.unsubscribe(); s2.unsubscribe(); s3.unsubscribe(); });
      });
    }

    /// <summary>(old, new) on each change after subscribing; the current value is not sent.</summary>
    public static IObservable<Tpl<A, A>> changes<A>(this IRxVal<A> rx) {
      return new AnonObservable<Tpl<A, A>>(onEvent => {
        // The first event received is only stored as the starting value. Equal consecutive values
        // are skipped, so events 1, 1, 2 send only (1, 2).
        var first = true;
        var last = default(A);
        return rx.subscribe(a => {
          var old = last;
          last = a;
          if (first) first = false;
          else if (!EqualityComparer<A>.Default.Equals(old, a)) onEvent(F.t(old, a));
        });
      });
    }

    /// <summary>A read-only view.</summary>
    public static IRxVal<A> toVal<A>(this IRxRef<A> rx) {
      // rx.subscribe is passed as a method group, so the view forwards subscriptions straight to
      // the ref but exposes no way to write.
      return new RxVal<A>(() => rx.value, rx.subscribe);
    }
  }
}
