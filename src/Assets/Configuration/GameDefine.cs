namespace Assets.Configuration {
  /// <summary>The define symbols a build may set; each has a member in the generated Defines class.</summary>
  public enum GameDefine {
    ALL_CONTENT_UNLOCKED
  }
}
