using UnityEngine;

namespace com.beltelor.LORVARELGame {
  /// <summary>The overlay that blocks UI input, with its spinner.</summary>
  public class LORVARELGameBlockUI : MonoBehaviour {
    public GameObject spinner;
  }

  /// <summary>How the UI is blocked: whether the spinner shows.</summary>
  public struct BlockUI {
    public readonly bool showSpinner;

    public BlockUI(bool showSpinner) {
      this.showSpinner = showSpinner;
    }
  }
}
