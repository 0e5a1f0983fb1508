/*
 * Provides push-based events: a subscriber registers a callback and gets back a Subscription whose
 * unsubscribe runs its removal action once. Observable keeps its subscribers in an immutable list,
 * so submit walks a snapshot while callbacks add or remove entries. Each entry's isSubscribed flag
 * is checked again before its callback runs, so a subscriber removed during dispatch gets no more
 * events. Subject makes submit public as push, and AnonObservable hands subscribe to a supplied
 * function.
 */
using System.Collections.Immutable;

namespace com.beltelor.LORVARELLib.Reactive {
  public interface ISubscription {
    void unsubscribe();
  }

  public interface IObservable<A> {
    ISubscription subscribe(Act<A> onEvent);
  }

  public interface IObserver<A> {
    void push(A value);
  }

  public class Subscription : ISubscription {
    readonly Act onUnsubscribe;
    public bool isSubscribed { get; private set; } = true;

    public Subscription(Act onUnsubscribe) { this.onUnsubscribe = onUnsubscribe; }

    /// <summary>
    /// A second call returns at once, so onUnsubscribe runs at most once.
    /// </summary>
    public void unsubscribe() {
      if (!isSubscribed) return;
      isSubscribed = false;
      onUnsubscribe();
    }
  }

  /// <summary>
  /// Sends each event to the subscribers that are subscribed when it is sent; subscribing or
  /// unsubscribing while an event is being sent is allowed.
  /// </summary>
  public class Observable<A> : IObservable<A> {
    ImmutableList<Subscriber> subscribers = ImmutableList<Subscriber>.Empty;

    struct Subscriber {
      public readonly Subscription subscription;
      public readonly Act<A> onEvent;
      public Subscriber(Subscription subscription, Act<A> onEvent) {
        this.subscription = subscription;
        this.onEvent = onEvent;
      }
    }

    public virtual ISubscription subscribe(Act<A> onEvent) {
      // The variable is declared before it is assigned so the removal lambda can capture its own
      // subscription. Removal compares by reference, so subscribing the same handler twice gives
      // two separate entries.
      Subscription subscription = null;
      subscription = new Subscription(() =>
        subscribers = subscribers.RemoveAll(t => t.subscription == subscription)
      );
      subscribers = subscribers.Add(new Subscriber(subscription, onEvent));
      return subscription;
    }

    protected void submit(A a) {
      foreach (var t in subscribers) if (t.subscription.isSubscribed) t.onEvent(a);
    }
  }

  public class Subject<A> : Observable<A>, IObserver<A> {
    public void push(A value) { submit(value); }
  }

  /// <summary>An observable made from a subscribe function.</summary>
  class AnonObservable<A> : IObservable<A> {
    readonly Fn<Act<A>, ISubscription> _subscribe;
    public AnonObservable(Fn<Act<A>, ISubscription> subscribe) { _subscribe = subscribe; }
    public ISubscription subscribe(Act<A> onEvent) { return _subscribe(onEvent); }
  }
}
