using com.beltelor.LORVARELLib.Configuration;

namespace com.beltelor.LORVARELGame {
  /// <summary>A config's version, as the service and the cache name it ("fkrs-2").</summary>
  public struct CfgVer {
    public readonly string version;

    public CfgVer(string version) { this.version = version; }

    public override string ToString() { return version; }
  }

  /// <summary>A config's JSON text with where it came from.</summary>
  public class ConfigJsonWithSource {
    public readonly Config.Urls urls;
    public readonly CfgVer version;
    public readonly string json;

    public ConfigJsonWithSource(Config.Urls urls, CfgVer version, string json) {
      this.urls = urls;
      this.version = version;
      this.json = json;
    }

    public override string ToString() { return $"ConfigJsonWithSource[{version} from {urls.reportUrl}]"; }
  }
}
