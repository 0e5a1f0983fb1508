/*
 * Whole-millisecond time spans; fromSeconds rounds to the nearest millisecond, so 1.2346s becomes
 * 1235ms, and 2.minutes() gives 120000ms.
 */
namespace com.beltelor.LORVARELLib.Data {
  /// <summary>A span of time in whole milliseconds.</summary>
  public struct Duration {
    public readonly int millis;

    public Duration(int millis) { this.millis = millis; }

    public static Duration fromSeconds(float seconds) { return new Duration((int) System.Math.Round(seconds * 1000)); }

    public override string ToString() { return $"{millis}ms"; }
  }

  public static class DurationExts {
    public static Duration minutes(this int minutes) { return new Duration(minutes * 60 * 1000); }
  }
}
