using System;
using com.beltelor.LORVARELLib.Concurrent;

namespace com.beltelor.LORVARELLib.Retry {
  /// <summary>
  /// Runs `start` again after a delay on each failure, until the retries are used up; then the
  /// final failure handler gets the message.
  /// </summary>
  public class Retry<A> {
    readonly int retries;
    readonly float delayS;
    readonly Action _start;
    readonly Act<A> onFinalFailure;
    int retriesLeft;

    public Retry(int retries, float delayS, Action start, Act<A> onFinalFailure) {
      this.retries = retries;
      this.delayS = delayS;
      _start = start;
      this.onFinalFailure = onFinalFailure;
    }

    public void start() {
      retriesLeft = retries;
      _start();
    }

    public void failure(Fn<A> msg) {
      if (retriesLeft-- > 0) ASync.WithDelay(delayS, _start);
      else onFinalFailure(msg());
    }
  }
}
