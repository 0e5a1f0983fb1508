using System;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Functional.Matching {
  /// <summary>A switch on the runtime type: the first <c>when</c> whose type fits gives the result.</summary>
  public static class Match {
    public static Matcher<A> match<A>(A value) { return new Matcher<A>(value); }
  }

  public struct Matcher<A> {
    readonly A value;
    public Matcher(A value) { this.value = value; }
    public ReturningMatcher<A, R> returning<R>() { return new ReturningMatcher<A, R>(value, Option<R>.None); }
  }

  public struct ReturningMatcher<A, R> {
    readonly A value;
    readonly Option<R> result;

    public ReturningMatcher(A value, Option<R> result) {
      this.value = value;
      this.result = result;
    }

    public ReturningMatcher<A, R> when<T>(Fn<T, R> onMatch) {
      if (result.isEmpty && value is T) return new ReturningMatcher<A, R>(value, new Option<R>(onMatch((T) (object) value)));
      return this;
    }

    public R get() {
      var v = value;
      return result.getOrThrow(() => new ArgumentException($"Nothing matched {v}!"));
    }
  }
}
