using com.beltelor.LORVARELLib.Components.DebugConsole;
using UnityEngine;

namespace Assets.Code.Utils {
  /// <summary>Developer shortcuts: in the editor only, switched on from the debug console.</summary>
  public static class TestingShortcuts {
    public static bool enabled { get; private set; }

    public static void init() {
      if (!Application.isEditor) return;
      DConsole.instance.onShow += dc =>
        dc.registrarFor("Testing shortcuts").register("Toggle", () => enabled = !enabled);
    }
  }
}
