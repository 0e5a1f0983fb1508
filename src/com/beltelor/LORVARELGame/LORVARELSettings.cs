using System.Collections.Immutable;
using com.beltelor.LORVARELLib.Functional;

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

    // No analytics and no error reporting are configured: the game sends neither.
    public static readonly Option<LORVARELGame.AnalyticsData> analytics = F.none<LORVARELGame.AnalyticsData>();
    public static readonly Option<LORVARELGame.ErrorReportingData> errorReportingData = F.none<LORVARELGame.ErrorReportingData>();
    public const bool androidUseStableLayout = false;

    public static readonly string[] geocodingUrls = {
      "http://127.0.0.1:18086/geo/1/csv", "http://127.0.0.1:18086/geo/2/csv", "http://127.0.0.1:18086/geo/3/csv"
    };
  }
}
