using System;

namespace com.beltelor.LORVARELLib.Concurrent {
  /// <summary>The writing side of a Future.</summary>
  public sealed class Promise<A> {
    internal readonly Future<A> future;

    internal Promise(Future<A> future) { this.future = future; }

    /// <summary>Completing twice is a fault of the caller.</summary>
    public void complete(A a) {
      if (!tryComplete(a)) throw new InvalidOperationException(
        $"Can't complete {future} with {a}: it is already completed"
      );
    }

    /// <summary>False (and no change) when the future is already completed.</summary>
    public bool tryComplete(A a) { return future.tryComplete(a); }
  }
}
