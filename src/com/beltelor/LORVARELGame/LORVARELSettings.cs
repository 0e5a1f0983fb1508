using System.Collections.Immutable;

namespace com.beltelor.LORVARELGame {
  /// <summary>
  /// The generated per-game settings. This build asks the stand-in config and geocoding service on
  /// this machine (stubs/services, see README).
  /// </summary>
  public static class LORVARELSettings {
    public static class configurationUrls {
      public static readonly ImmutableArray<string> game = ImmutableArray.Create("http://127.0.0.1:18086/config");
      public static readonly ImmutableArray<string> lorvarelGame = ImmutableArray.Create("http://127.0.0.1:18086/config");
    }

    public static readonly string[] geocodingUrls = {
      "http://127.0.0.1:18086/geo/1/csv", "http://127.0.0.1:18086/geo/2/csv", "http://127.0.0.1:18086/geo/3/csv"
    };
  }
}
