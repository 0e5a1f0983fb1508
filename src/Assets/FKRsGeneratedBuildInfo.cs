namespace Assets {
  /// <summary>Build info that a Unity build generates; the host sets the edition before the start.</summary>
  public static class FKRsGeneratedBuildInfo {
    public static GameFlavor flavor = GameFlavor.PRODUCTION;
  }

  /// <summary>The generated define symbols (see GameDefine).</summary>
  public static class Defines {
    public const bool ALL_CONTENT_UNLOCKED = false;
  }

  /// <summary>The generated layer and scene names (TypeSafe).</summary>
  public static class SRLayers {
    public static readonly TypeSafe.Layer
      Default = new TypeSafe.Layer("Default", 0),
      Terrain = new TypeSafe.Layer("Terrain", 8),
      Body = new TypeSafe.Layer("Body", 9),
      Wheel = new TypeSafe.Layer("Wheel", 10),
      Menu = new TypeSafe.Layer("Menu", 11);
  }

  public static class SRScenes {
    public static readonly TypeSafe.Scene Loader = new TypeSafe.Scene("Loader", 0);
  }
}
