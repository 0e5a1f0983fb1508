/*
 * Measures nested, named time scopes. openScope pushes the scope's path and the current stopwatch
 * reading onto a stack. closeScope pops the innermost scope and passes its path and elapsed
 * milliseconds to the callback given at construction. Calls must pair up, with the innermost scope
 * closed first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using com.beltelor.LORVARELLib.Data;

namespace com.beltelor.LORVARELLib.Utilities {
  public interface ITiming {
    void openScope(string name);
    void closeScope();
  }

  public struct TimingData {
    /// <summary>The names of the open scopes, outermost first, joined by '/'.</summary>
    public readonly string scope;
    public readonly Duration duration;

    public TimingData(string scope, Duration duration) {
      this.scope = scope;
      this.duration = duration;
    }

    public string durationStr => duration.ToString();
  }

  /// <summary>Nested scopes; closing the innermost one reports how long it was open.</summary>
  public class Timing : ITiming {
    readonly Act<TimingData> onClose;
    readonly Stack<KeyValuePair<string, TimeSpan>> scopes = new Stack<KeyValuePair<string, TimeSpan>>();
    readonly Stopwatch clock = Stopwatch.StartNew();

    public Timing(Act<TimingData> onClose) { this.onClose = onClose; }

    public void openScope(string name) {
      // The path builds on the parent's full path, so opening "load" and then "ui" gives
      // "load/ui".
      var path = scopes.Count == 0 ? name : scopes.Peek().Key + "/" + name;
      scopes.Push(new KeyValuePair<string, TimeSpan>(path, clock.Elapsed));
    }

    public void closeScope() {
      if (scopes.Count == 0) throw new InvalidOperationException("No timing scope is open");
      var scope = scopes.Pop();
      // The cast truncates to whole milliseconds, so a scope open for 2.7 ms reports 2.
      onClose(new TimingData(scope.Key, new Duration((int) (clock.Elapsed - scope.Value).TotalMilliseconds)));
    }
  }
}
