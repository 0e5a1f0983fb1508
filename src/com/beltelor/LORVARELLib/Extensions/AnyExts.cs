/*
 * Small helpers usable on any value, and cast, which checks a value's type as an Either or throws.
 */
using System;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Extensions {
  public static class AnyExts {
    /// <summary>
    /// Applies f to the receiver, letting a chain continue with the result.
    /// </summary>
    public static B mapVal<A, B>(this A a, Fn<A, B> f) { return f(a); }
    public static A tap<A>(this A a, Act<A> f) { f(a); return a; }
    /// <summary>Runs a block in expression position; the receiver only names the scope.</summary>
    public static B locally<A, B>(this A a, Fn<B> f) { return f(); }
    public static Option<A> some<A>(A a) { return new Option<A>(a); }
    public static CastBuilder<A> cast<A>(this A a) { return new CastBuilder<A>(a); }
  }

  public struct CastBuilder<A> {
    readonly A value;
    public CastBuilder(A value) { this.value = value; }

    public Either<string, B> toE<B>() {
      // A null value is never of type B, so it always gives a Left starting "Can't cast null to".
      if (value is B) return Either<string, B>.Right((B) (object) value);
      return Either<string, B>.Left(
        $"Can't cast {(value == null ? "null" : value.GetType().FullName)} to {typeof(B).FullName}"
      );
    }

    /// <summary>
    /// The Left's message becomes an InvalidCastException.
    /// </summary>
    public B to<B>() { return toE<B>().fold(err => { throw new InvalidCastException(err); }, b => b); }
  }
}
