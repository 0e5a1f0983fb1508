using UnityEngine;

namespace Assets.Code.Utils {
  /// <summary>The splash and smoke effects that level parts spawn.</summary>
  public static class WaterSplash {
    public static GameObject splashPrefab { get; private set; }
    public static GameObject smokePrefab { get; private set; }

    public static void init(GameObject splash, GameObject smoke) {
      splashPrefab = splash;
      smokePrefab = smoke;
    }
  }
}
