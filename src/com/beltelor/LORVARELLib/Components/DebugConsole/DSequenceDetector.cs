using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Components.DebugConsole {
  /// <summary>
  /// Runs onMatch when taps hit the regions of a width x height grid of the screen in the order of
  /// `sequence` (region index = row * width + column, rows from the top). A wrong tap starts the
  /// matching over.
  /// </summary>
  class DSequenceDetector : MonoBehaviour {
    int width, height, matched;
    int[] sequence;
    Act onMatch;

    internal void init(int width, int height, int[] sequence, Act onMatch) {
      this.width = width;
      this.height = height;
      this.sequence = sequence;
      this.onMatch = onMatch;
    }

    void Update() {
      if (!Input.GetMouseButtonDown(0)) return;
      var p = Input.mousePosition;
      var column = Mathf.Clamp((int) (p.x * width / Screen.width), 0, width - 1);
      var row = Mathf.Clamp((int) ((Screen.height - p.y) * height / Screen.height), 0, height - 1);
      var region = row * width + column;
      matched = region == sequence[matched] ? matched + 1 : region == sequence[0] ? 1 : 0;
      if (matched < sequence.Length) return;
      matched = 0;
      onMatch();
    }
  }
}
