/*
 * Tests for futures and promises in the concurrent library. Every promise is completed by hand, so
 * no engine frames run. They cover callbacks added before and after completion, map, single
 * completion, firstOf, firstOfSuccessfulCollect and the one-at-a-time request queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using Xunit;

public class LibConcurrentTests {
  [Fact]
  public void futureRunsCallbacksOnceCompletedAndRefusesASecondCompletion() {
    Promise<int> p;
    // async returns the future and hands out, through p, the promise that completes it.
    var f = Future<int>.async(out p);
    var got = new List<string>();
    f.onComplete(v => got.Add("before " + v));
    var mapped = f.map(v => v * 2);
    Assert.Empty(got);
    // A mapped future stays empty until its source completes.
    Assert.True(mapped.value.isEmpty);

    p.complete(3);
    // A callback added after completion runs at once with the stored value.
    f.onComplete(v => got.Add("after " + v));
    Assert.Equal(new[] {"before 3", "after 3"}, got);
    Assert.Equal(6, mapped.value.get);
    // complete on a promise that already completed throws, while tryComplete returns false; the
    // first value stays in place.
    Assert.Throws<InvalidOperationException>(() => p.complete(4));
    Assert.False(p.tryComplete(5));
    Assert.Equal(3, f.value.get);
  }

  [Fact]
  public void firstOfTakesTheEarliestAndFirstOfSuccessfulCollectTheFirstRightOrAllLefts() {
    Promise<string> p1, p2;
    var first = Future.firstOf(Future<string>.async(out p1), Future<string>.async(out p2));
    // p2 completes first, so firstOf takes "b" and ignores the later "a".
    p2.complete("b");
    p1.complete("a");
    Assert.Equal("b", first.value.get);

    var ps = new Promise<Either<string, int>>[3];
    var fs = Enumerable.Range(0, 3).Select(i => Future<Either<string, int>>.async(out ps[i])).ToArray();
    // Takes the first Right in completion order, not index order: e1 is skipped, and 2 wins before
    // 0 arrives.
    var found = fs.firstOfSuccessfulCollect(errs => string.Join(",", errs));
    ps[1].complete(Either<string, int>.Left("e1"));
    ps[2].complete(Either<string, int>.Right(2));
    ps[0].complete(Either<string, int>.Right(0));
    Assert.Equal(2, found.value.get.rightValue.get);

    var qs = new Promise<Either<string, int>>[2];
    var failed = Enumerable.Range(0, 2).Select(i => Future<Either<string, int>>.async(out qs[i]))
      .firstOfSuccessfulCollect(errs => string.Join(",", errs));
    qs[1].complete(Either<string, int>.Left("e1"));
    // With one future still pending, there is no answer yet.
    Assert.True(failed.value.isEmpty);
    qs[0].complete(Either<string, int>.Left("e0"));
    // When every future is Left, the errors are joined in index order as "e0,e1", even though e1
    // arrived first.
    Assert.Equal("e0,e1", failed.value.get.leftValue.get);
  }

  [Fact]
  public void oneAtATimeQueueStartsARequestOnlyAfterThePreviousCompletes() {
    var started = new List<Promise<string>>();
    var inputs = new List<int>();
    // The handler records each started input and keeps its promise, so the test decides when each
    // request finishes.
    var queue = new ASyncOneAtATimeQueue<int, string>((i, p) => { inputs.Add(i); started.Add(p); });
    var f1 = queue.query(1);
    var f2 = queue.query(2);
    var f3 = queue.query(3);
    // Only the first query has started; 2 and 3 wait in the queue.
    Assert.Equal(new[] {1}, inputs);

    started[0].complete("one");
    // Completing request 1 is what starts request 2.
    Assert.Equal(new[] {1, 2}, inputs);
    started[1].complete("two");
    started[2].complete("three");
    Assert.Equal(new[] {"one", "two", "three"}, new[] {f1, f2, f3}.Select(f => f.value.get));
    // With the queue drained, a new query starts at once.
    queue.query(4);
    Assert.Equal(new[] {1, 2, 3, 4}, inputs);
  }
}
