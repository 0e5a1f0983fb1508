using System.Collections.Generic;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using UnityEngine.UI;

namespace com.beltelor.LORVARELLib.Components.DebugConsole {
  /// <summary>
  /// The console on screen: a close button, then each group with its entries. Pressing an entry
  /// runs it and shows what it returned beside its name.
  /// </summary>
  static class DConsoleView {
    static GameObject current;

    internal static void show(Dictionary<string, List<KeyValuePair<string, Fn<object>>>> entries) {
      if (current) Object.Destroy(current);
      var view = current = new GameObject("DConsole");
      Object.DontDestroyOnLoad(view);
      text(view, "DConsole Close", "Close").uiClick().subscribe(_ => Object.Destroy(view));
      foreach (var group in entries) {
        var header = text(view, group.Key, group.Key).gameObject;
        foreach (var entry in group.Value) {
          var e = entry;
          var label = text(header, e.Key, e.Key);
          label.uiClick().subscribe(_ => label.text = $"{e.Key}: {e.Value() ?? "null"}");
        }
      }
    }

    static Text text(GameObject parent, string name, string value) {
      var go = new GameObject(name);
      go.transform.SetParent(parent.transform, false);
      var t = go.AddComponent<Text>();
      t.text = value;
      return t;
    }
  }
}
