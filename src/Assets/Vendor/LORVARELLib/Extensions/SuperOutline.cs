using UnityEngine.UI;

namespace Assets.Vendor.LORVARELLib.Extensions {
  /// <summary>An outline drawn `count` times around the graphic, for a thicker and smoother edge.</summary>
  public class SuperOutline : Outline {
    public int count = 1;
  }
}
