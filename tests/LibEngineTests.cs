/*
 * Tests for the engine-driven parts of the library: future timeouts and the retry helper run
 * through the engine's frame loop after a reset, and preference values are written and read back.
 * The preference test points PlayerPrefs at a temporary file and restores the old file in finally.
 */
using System;
using System.IO;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Retry;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class LibEngineTests {
  [Fact]
  public void timeoutGivesTheWaitAsLeftAndRetryRestartsUntilItGivesUp() {
    Engine.reset();
    Promise<int> p1, p2;
    // Two forms of timeout: the extension method on late and the static Future.timeout on inTime.
    var late = Future<int>.async(out p1).timeout(0.1f);
    var inTime = Future.timeout(Future<int>.async(out p2), 5f);
    p2.complete(1);
    Assert.True(Engine.runUntil(() => late.isCompleted, 2));
    // Completing after the timeout leaves the result unchanged; it stays the Left holding the time
    // waited.
    p1.complete(2);
    // The Left carries the time waited. A 0.1 s limit gives at least 100 ms, with slack up to a
    // second for frame timing.
    Assert.InRange(late.value.get.leftValue.get.millis, 100, 1000);
    Assert.Equal(1, inTime.value.get.rightValue.get);

    var starts = 0;
    string gaveUp = null;
    // At most 2 retries, 0.05 s apart. The start action counts starts, and the give-up action
    // keeps the last message.
    var retry = new Retry<string>(2, 0.05f, () => starts++, msg => gaveUp = msg);
    retry.start();
    retry.failure(() => "first");
    // The restart is delayed, so starts stays 1 until frames pass.
    Assert.Equal(1, starts);
    Assert.True(Engine.runUntil(() => starts == 2, 2));
    retry.failure(() => "second");
    Assert.True(Engine.runUntil(() => starts == 3, 2));
    // The third failure is past the 2 retries, so its message goes to the give-up action and no
    // further start follows, as running 0.1 s more confirms.
    retry.failure(() => "third");
    Assert.Equal("third", gaveUp);
    Engine.runFor(0.1f);
    Assert.Equal(3, starts);
  }

  [Fact]
  public void prefValsSurviveARestart() {
    var oldFile = PlayerPrefs.file;
    var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
    try {
      PlayerPrefs.file = file;
      var fuel = PrefVal.player.integer("fuel", 5).toRxRef();
      Assert.Equal(5, fuel.value);
      fuel.value = 7;
      var date = new DateTime(2021, 3, 4, 5, 6, 7);
      PrefVal.player.dateTime("refill", new DateTime(2000, 1, 1)).write(date);
      // 0 minus 1 as a uint wraps to uint.MaxValue, which the read after the restart expects.
      PrefVal.player.unsingedInteger("coins", 0, true).writeFn(c => c - 1);
      PrefVal.player.boolean("sound", defaultValue: true, cached: true).value = false;

      // Setting the file again simulates a restart, so the reads below must find what was written
      // above.
      PlayerPrefs.file = file;
      Assert.Equal(7, PrefVal.player.integer("fuel", 5).read);
      Assert.Equal(date, PrefVal.player.dateTime("refill", new DateTime(2000, 1, 1)).value);
      Assert.Equal(uint.MaxValue, PrefVal.player.unsingedInteger("coins", 0).read);
      Assert.False(PrefVal.player.boolean("sound", true).read);
      // A key that was never written reads back as its default.
      Assert.Equal(1.5f, PrefVal.player.flt("best", 1.5f).read);
    } finally {
      PlayerPrefs.file = oldFile;
      File.Delete(file);
    }
  }
}
