using System.Collections.Generic;

namespace com.beltelor.LORVARELLib.Reactive {
  /// <summary>A value that changes over time. Subscribing gives the current value at once.</summary>
  public interface IRxVal<A> : IObservable<A> {
    A value { get; }
  }

  public interface IRxRef<A> : IRxVal<A> {
    new A value { get; set; }
  }

  /// <summary>A settable IRxVal; setting an equal value sends nothing.</summary>
  public class RxRef<A> : Observable<A>, IRxRef<A> {
    A _value;

    public RxRef(A initial) { _value = initial; }

    public A value {
      get { return _value; }
      set {
        if (EqualityComparer<A>.Default.Equals(_value, value)) return;
        _value = value;
        submit(value);
      }
    }

    public override ISubscription subscribe(Act<A> onEvent) {
      var subscription = base.subscribe(onEvent);
      onEvent(_value);
      return subscription;
    }

    public override string ToString() { return $"RxRef({_value})"; }
  }

  public static class RxRef {
    public static IRxRef<A> a<A>(A value) { return new RxRef<A>(value); }
  }

  /// <summary>
  /// An IRxVal read through functions. Each subscriber gets the current value first and then
  /// only values that differ from the last one it got.
  /// </summary>
  class RxVal<A> : IRxVal<A> {
    readonly Fn<A> get;
    readonly Fn<Act<A>, ISubscription> _subscribe;

    public RxVal(Fn<A> get, Fn<Act<A>, ISubscription> subscribe) {
      this.get = get;
      _subscribe = subscribe;
    }

    public A value => get();

    public ISubscription subscribe(Act<A> onEvent) {
      var first = true;
      var last = default(A);
      return _subscribe(a => {
        if (!first && EqualityComparer<A>.Default.Equals(last, a)) return;
        first = false;
        last = a;
        onEvent(a);
      });
    }

    public override string ToString() { return $"RxVal({value})"; }
  }
}
