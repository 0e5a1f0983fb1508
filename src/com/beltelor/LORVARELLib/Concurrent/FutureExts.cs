using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELLib.Concurrent {
  public static class FutureExts {
    /// <summary>Some is a completed future; None never completes.</summary>
    public static Future<A> toFuture<A>(this Option<A> opt) {
      return opt.isSome ? Future.successful(opt.get) : Future<A>.unfulfilled;
    }

    /// <summary>None until the future completes, then Some of its value.</summary>
    public static IRxVal<Option<A>> toRxVal<A>(this Future<A> future) {
      var rx = new RxRef<Option<A>>(future.value);
      future.onComplete(a => rx.value = new Option<A>(a));
      return rx.toVal();
    }

    public static void onSuccess<A, B>(this Future<Either<A, B>> future, Act<B> f) {
      future.onComplete(e => e.rightValue.each(f));
    }

    /// <summary>Completes only with a Right; a Left leaves it uncompleted.</summary>
    public static Future<B> dropError<A, B>(this Future<Either<A, B>> future) {
      return future.flatMap(e => e.fold(_ => Future<B>.unfulfilled, Future.successful));
    }

    /// <summary>
    /// The first Right wins. When every future has completed with a Left, the errors, in the
    /// order of the futures, are collected into the Left.
    /// </summary>
    public static Future<Either<C, B>> firstOfSuccessfulCollect<A, B, C>(
      this IEnumerable<Future<Either<A, B>>> enumerable, Fn<IEnumerable<A>, C> collect
    ) {
      var futures = enumerable.ToArray();
      return Future<Either<C, B>>.async(p => {
        var errors = new A[futures.Length];
        var errorsLeft = futures.Length;
        if (errorsLeft == 0) p.complete(Either<C, B>.Left(collect(errors)));
        for (var i = 0; i < futures.Length; i++) {
          var idx = i;
          futures[i].onComplete(e => e.voidFold(
            err => {
              errors[idx] = err;
              if (--errorsLeft == 0) p.tryComplete(Either<C, B>.Left(collect(errors)));
            },
            b => p.tryComplete(Either<C, B>.Right(b))
          ));
        }
      });
    }

    public static void completeError<A>(this Promise<Try<A>> promise, Exception ex) {
      promise.complete(new Try<A>(ex));
    }

    public static bool tryCompleteError<A>(this Promise<Try<A>> promise, Exception ex) {
      return promise.tryComplete(new Try<A>(ex));
    }
  }
}
