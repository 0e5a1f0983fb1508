namespace Assets {
  /// <summary>The edition a build makes; the generated build info names it.</summary>
  public enum GameFlavor { PRODUCTION, ADVANCED, PONY }
}
