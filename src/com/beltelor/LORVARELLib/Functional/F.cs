using System;
using System.Collections.Generic;

namespace com.beltelor.LORVARELLib.Functional {
  public static class F {
    public static Option<A> none<A>() { return Option<A>.None; }
    public static Option<A> some<A>(A a) { return new Option<A>(a); }
    /// <summary>None for null, also for destroyed Unity objects, which compare equal to null.</summary>
    public static Option<A> opt<A>(A a) where A : class {
      return a == null || a.Equals(null) ? Option<A>.None : new Option<A>(a);
    }

    public static Tpl<A, B> t<A, B>(A a, B b) { return new Tpl<A, B>(a, b); }
    public static Tpl<A, B, C, D> t<A, B, C, D>(A a, B b, C c, D d) { return new Tpl<A, B, C, D>(a, b, c, d); }

    public static These<A, B> these<A, B>(A a, B b) { return new These<A, B>(a, b); }
    public static These<A, B> thiz<A, B>(A a) { return new These<A, B>(a); }

    public static Unit unit => new Unit();

    public static Lazy<A> lazy<A>(Fn<A> initializer) { return new Lazy<A>(initializer); }

    public static A throws<A>(Exception ex) { throw ex; }

    public static List<A> emptyList<A>() { return new List<A>(); }

    public static Try<A> doTry<A>(Fn<A> f) {
      try { return new Try<A>(f()); }
      catch (Exception e) { return new Try<A>(e); }
    }

    public static Either<A, B> left<A, B>(A a) { return Either<A, B>.Left(a); }
  }
}
