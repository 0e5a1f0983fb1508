using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Utils {
  /// <summary>A world's look for a text.</summary>
  [Serializable]
  public class TextStyle {
    public Color color = Color.white;

    public void applyStyle(Text text) { text.color = color; }
  }
}
