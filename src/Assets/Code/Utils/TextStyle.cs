using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Utils {
  /// <summary>A world's look for a text or an image.</summary>
  [Serializable]
  public class TextStyle {
    public Color color = Color.white;

    public void applyStyle(Graphic graphic) { graphic.color = color; }
  }
}
