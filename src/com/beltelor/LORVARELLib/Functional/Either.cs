using System;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace com.beltelor.LORVARELLib.Functional {
  /// <summary>Either a left A (by convention the error) or a right B.</summary>
  public struct Either<A, B> {
    readonly A _left;
    readonly B _right;
    readonly bool isRight;

    public Either(A left) { _left = left; _right = default(B); isRight = false; }
    public Either(B right) { _left = default(A); _right = right; isRight = true; }

    public static Either<A, B> Left(A a) { return new Either<A, B>(a); }
    public static Either<A, B> Right(B b) { return new Either<A, B>(b); }

    public Option<A> leftValue => isRight ? Option<A>.None : new Option<A>(_left);
    public Option<B> rightValue => isRight ? new Option<B>(_right) : Option<B>.None;
    public A leftOrThrow {
      get {
        if (isRight) throw new InvalidOperationException($"#leftOrThrow on {this}!");
        return _left;
      }
    }

    public R fold<R>(Fn<A, R> onLeft, Fn<B, R> onRight) { return isRight ? onRight(_right) : onLeft(_left); }
    public void voidFold(Act<A> onLeft, Act<B> onRight) { if (isRight) onRight(_right); else onLeft(_left); }

    public Either<C, D> map<C, D>(Fn<A, C> onLeft, Fn<B, D> onRight) {
      return isRight ? new Either<C, D>(onRight(_right)) : new Either<C, D>(onLeft(_left));
    }
    public Either<C, B> mapLeft<C>(Fn<A, C> f) {
      return isRight ? Either<C, B>.Right(_right) : Either<C, B>.Left(f(_left));
    }
    public Either<A, C> mapRight<C>(Fn<B, C> f) {
      return isRight ? Either<A, C>.Right(f(_right)) : Either<A, C>.Left(_left);
    }
    public Either<A, C> flatMapRight<C>(Fn<B, Either<A, C>> f) {
      return isRight ? f(_right) : Either<A, C>.Left(_left);
    }

    public override string ToString() { return isRight ? $"Right({_right})" : $"Left({_left})"; }
  }

  public struct LeftBuilder<A> {
    readonly A value;
    public LeftBuilder(A value) { this.value = value; }
    public Either<A, B> r<B>() { return Either<A, B>.Left(value); }
  }

  public struct RightBuilder<B> {
    readonly B value;
    public RightBuilder(B value) { this.value = value; }
    public Either<A, B> l<A>() { return Either<A, B>.Right(value); }
  }

  public static class EitherExts {
    public static LeftBuilder<A> left<A>(this A a) { return new LeftBuilder<A>(a); }
    public static RightBuilder<B> right<B>(this B b) { return new RightBuilder<B>(b); }

    public static Try<B> toTry<A, B>(this Either<A, B> e, Fn<A, Exception> onLeft) {
      return e.fold(a => new Try<B>(onLeft(a)), b => new Try<B>(b));
    }

    /// <summary>A validation keeps a list of errors on the left so that they can accumulate.</summary>
    public static Either<ImmutableList<A>, B> asValidation<A, B>(this Either<A, B> e) {
      return e.mapLeft(ImmutableList.Create);
    }

    public static Either<ImmutableList<A>, Tpl<B, C>> and<A, B, C>(
      this Either<ImmutableList<A>, B> v1, Either<ImmutableList<A>, C> v2
    ) { return combine(v1, v2, F.t); }

    public static Either<ImmutableList<A>, Tpl<B, C, D>> and<A, B, C, D>(
      this Either<ImmutableList<A>, Tpl<B, C>> v1, Either<ImmutableList<A>, D> v2
    ) { return combine(v1, v2, (t, d) => new Tpl<B, C, D>(t._1, t._2, d)); }

    public static Either<ImmutableList<A>, Tpl<B, C, D, E>> and<A, B, C, D, E>(
      this Either<ImmutableList<A>, Tpl<B, C, D>> v1, Either<A, E> e2
    ) { return combine(v1, e2.asValidation(), (t, e) => F.t(t._1, t._2, t._3, e)); }

    static Either<ImmutableList<A>, R> combine<A, B, C, R>(
      Either<ImmutableList<A>, B> v1, Either<ImmutableList<A>, C> v2, Fn<B, C, R> f
    ) {
      return v1.fold(
        errs1 => Either<ImmutableList<A>, R>.Left(v2.fold(errs1.AddRange, _ => errs1)),
        b => v2.mapRight(c => f(b, c))
      );
    }

    /// <summary>All rights in order, or every error of every left.</summary>
    public static Either<ImmutableList<E>, ImmutableList<A>> sequence<E, A>(
      this IEnumerable<Either<ImmutableList<E>, A>> validations
    ) {
      var errs = ImmutableList<E>.Empty;
      var values = ImmutableList<A>.Empty;
      foreach (var v in validations) v.voidFold(e => errs = errs.AddRange(e), a => values = values.Add(a));
      return errs.IsEmpty
        ? Either<ImmutableList<E>, ImmutableList<A>>.Right(values)
        : Either<ImmutableList<E>, ImmutableList<A>>.Left(errs);
    }
  }
}
