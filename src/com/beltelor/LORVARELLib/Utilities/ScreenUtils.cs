using UnityEngine;

namespace com.beltelor.LORVARELLib.Utilities {
  public static class ScreenUtils {
    /// <summary>A percentage of the screen width in pixels.</summary>
    public static float pWidthToAbs(float percent) { return Screen.width * percent / 100; }
    /// <summary>A percentage of the screen height in pixels.</summary>
    public static float pHeightToAbs(float percent) { return Screen.height * percent / 100; }
  }
}
