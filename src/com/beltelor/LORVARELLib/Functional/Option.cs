using System;
using System.Collections.Generic;

namespace com.beltelor.LORVARELLib.Functional {
  /// <summary>A value or nothing; default(Option&lt;A&gt;) is None.</summary>
  public struct Option<A> {
    public static Option<A> None => new Option<A>();

    readonly A value;
    public readonly bool isSome;

    public Option(A value) {
      this.value = value;
      isSome = true;
    }

    public bool isDefined => isSome;
    public bool isEmpty => !isSome;

    public A get {
      get {
        if (!isSome) throw new InvalidOperationException("#get on None!");
        return value;
      }
    }

    public A getOrElse(A orElse) { return isSome ? value : orElse; }
    public A getOrElse(Fn<A> orElse) { return isSome ? value : orElse(); }
    public A getOrThrow(Fn<Exception> ex) { if (!isSome) throw ex(); return value; }

    public Option<B> map<B>(Fn<A, B> f) { return isSome ? new Option<B>(f(value)) : Option<B>.None; }
    public Option<B> flatMap<B>(Fn<A, Option<B>> f) { return isSome ? f(value) : Option<B>.None; }
    public Option<A> filter(Fn<A, bool> p) { return isSome && p(value) ? this : None; }
    public bool exists(Fn<A, bool> p) { return isSome && p(value); }

    public B fold<B>(B ifNone, Fn<A, B> ifSome) { return isSome ? ifSome(value) : ifNone; }
    public B fold<B>(Fn<B> ifNone, Fn<A, B> ifSome) { return isSome ? ifSome(value) : ifNone(); }
    public B fold<B>(B ifNone, B ifSome) { return isSome ? ifSome : ifNone; }

    public void each(Act<A> f) { if (isSome) f(value); }
    public void voidFold(Act ifNone, Act<A> ifSome) { if (isSome) ifSome(value); else ifNone(); }

    public Either<L, A> toRight<L>(L left) {
      return isSome ? Either<L, A>.Right(value) : Either<L, A>.Left(left);
    }

    public IEnumerator<A> GetEnumerator() { if (isSome) yield return value; }

    public static Option<A> operator |(Option<A> a, Option<A> b) { return a.isSome ? a : b; }
    public static bool operator true(Option<A> o) { return o.isSome; }
    public static bool operator false(Option<A> o) { return !o.isSome; }

    public override string ToString() { return isSome ? $"Some({value})" : "None"; }
  }

  public static class OptionExts {
    public static Option<A> some<A>(this A a) { return new Option<A>(a); }
    public static Option<A> flatten<A>(this Option<Option<A>> o) { return o.flatMap(_ => _); }
    public static Option<A> opt<A>(this bool condition, A a) { return condition ? new Option<A>(a) : Option<A>.None; }
  }
}
