namespace com.beltelor.LORVARELGame {
  /// <summary>Build info that the build tools generate per game.</summary>
  public static class GeneratedBuildInfo {
    /// <summary>Empty: no store key ships with this build.</summary>
    public const string androidPublicKey = "";
  }

  /// <summary>The app parts enabled in this build (generated).</summary>
  public static class Parts {
    public const bool tlpgame_config = true;
    public const bool tlpgame_ads = true;
  }
}
