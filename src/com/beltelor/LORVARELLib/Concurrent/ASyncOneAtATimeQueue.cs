using System.Collections.Generic;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Concurrent {
  /// <summary>
  /// Runs requests one at a time: the next one starts only when the promise of the one before it
  /// is completed.
  /// </summary>
  public class ASyncOneAtATimeQueue<A, B> {
    readonly Act<A, Promise<B>> execute;
    readonly Queue<Tpl<A, Promise<B>>> waiting = new Queue<Tpl<A, Promise<B>>>();
    bool running;

    public ASyncOneAtATimeQueue(Act<A, Promise<B>> execute) { this.execute = execute; }

    public Future<B> query(A input) {
      Promise<B> promise;
      var future = Future<B>.async(out promise);
      waiting.Enqueue(F.t(input, promise));
      if (!running) next();
      return future;
    }

    void next() {
      running = waiting.Count != 0;
      if (!running) return;
      var request = waiting.Dequeue();
      request._2.future.onComplete(_ => next());
      execute(request._1, request._2);
    }
  }
}
