/*
 * Tests for reactive values: a subscriber first gets the current value and then only real changes,
 * and map, changes and zip follow that rule.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using Xunit;

public class LibReactiveTests {
  [Fact]
  public void rxValGivesTheCurrentValueFirstThenOnlyChanges() {
    var rx = RxRef.a(1);
    var seen = new List<int>();
    var mapped = new List<bool>();
    var changes = new List<string>();
    var sub = rx.subscribe(seen.Add);
    rx.map(v => v > 1).subscribe(mapped.Add);
    rx.changes().subscribe(t => changes.Add(t._1 + ">" + t._2));

    // Setting the same value 1 again emits nothing to any subscriber.
    rx.value = 1;
    rx.value = 2;
    rx.value = 3;
    sub.unsubscribe();
    rx.value = 4;
    Assert.Equal(new[] {1, 2, 3}, seen);
    // The mapped stream gives false for 1 and true for 2. Values 3 and 4 map to true again, so
    // nothing more is emitted.
    Assert.Equal(new[] {false, true}, mapped);
    // changes emits old>new pairs and is unaffected by unsubscribing sub.
    Assert.Equal(new[] {"1>2", "2>3", "3>4"}, changes);
  }

  [Fact]
  public void handlersCanUnsubscribeDuringTheFirstValueAndZipFollowsEachSide() {
    var rx = RxRef.a(1);
    var seen = new List<int>();
    // Unsubscribing inside the handler during the first value stops every later value.
    rx.subscribe((v, sub) => { seen.Add(v); sub.unsubscribe(); });
    rx.value = 2;
    Assert.Equal(new[] {1}, seen);

    Promise<bool> p;
    var rxF = Future<bool>.async(out p).toRxVal().zip(rx, RxRef.a("x"));
    var zipped = new List<string>();
    rxF.subscribe(t => zipped.Add(t.ToString()));
    p.complete(true);
    // The zip emits once at subscription, with the future still None, and again when the future
    // completes; rx still holds 2 from above.
    Assert.Equal(new[] {"(None,2,x)", "(Some(True),2,x)"}, zipped);
  }
}
