namespace Assets.Code.Utils {
  /// <summary>Developer shortcuts: off (nothing in this build switches them on).</summary>
  public static class TestingShortcuts {
    public static bool enabled { get; }

    public static void init() { }
  }
}
