using System.Collections.Generic;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Components.DebugConsole {
  /// <summary>
  /// The debug console's registry. Each time the console is shown the onShow handlers run and
  /// register its entries afresh; running an entry shows what it returns.
  /// </summary>
  public class DConsole {
    public static readonly DConsole instance = new DConsole();
    public static readonly IEnumerable<bool> bools = new[] {true, false};

    /// <summary>Takes both `dc => ...` and `() => ...` handlers through +=.</summary>
    public class OnShow {
      internal readonly List<Act<DConsole>> handlers = new List<Act<DConsole>>();

      public static OnShow operator +(OnShow e, Act<DConsole> handler) { e.handlers.Add(handler); return e; }
      public static OnShow operator +(OnShow e, Act handler) { e.handlers.Add(_ => handler()); return e; }
    }

    public OnShow onShow = new OnShow();

    /// <summary>Entries by registrar name, in registration order.</summary>
    internal readonly Dictionary<string, List<KeyValuePair<string, Fn<object>>>> entries =
      new Dictionary<string, List<KeyValuePair<string, Fn<object>>>>();

    public DConsoleRegistrar registrarFor(string name) { return new DConsoleRegistrar(this, name); }

    /// <summary>Registers the entries afresh through onShow, then shows the console.</summary>
    public void show() {
      entries.Clear();
      foreach (var handler in onShow.handlers.ToArray()) handler(this);
      DConsoleView.show(entries);
    }

    /// <summary>
    /// Shows the console and emits when the regions of a width x height grid of the screen are
    /// tapped in the order of `sequence` (see DSequenceDetector).
    /// </summary>
    public static IObservable<Unit> registerDebugSequence(object mouseData, int width, int height, int[] sequence) {
      var invoked = new Subject<Unit>();
      var go = new GameObject("DConsole sequence");
      Object.DontDestroyOnLoad(go);
      go.AddComponent<DSequenceDetector>().init(width, height, sequence, () => {
        instance.show();
        invoked.push(F.unit);
      });
      return invoked;
    }

    internal void add(string registrar, string name, Fn<object> run) {
      List<KeyValuePair<string, Fn<object>>> list;
      if (!entries.TryGetValue(registrar, out list)) entries[registrar] = list = new List<KeyValuePair<string, Fn<object>>>();
      list.Add(new KeyValuePair<string, Fn<object>>(name, run));
    }
  }

  public struct DConsoleRegistrar {
    readonly DConsole console;
    readonly string name;

    public DConsoleRegistrar(DConsole console, string name) {
      this.console = console;
      this.name = name;
    }

    public void register<A>(string entryName, Fn<A> run) { console.add(name, entryName, () => run()); }
    public void register(string entryName, Act run) { console.add(name, entryName, () => { run(); return F.unit; }); }
  }
}
