/*
 * Keeps one fetched config per version as a JSON file and reads it back. store writes the fetch
 * url, report url, version and raw config text under fixed keys, and read expects those same keys,
 * so both must change together. store and read never throw: failures are logged, and reading then
 * gives None.
 */
using System;
using System.Collections.Generic;
using System.IO;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Filesystem;
using com.beltelor.LORVARELLib.Formats.MiniJSON;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;

namespace com.beltelor.LORVARELGame {
  /// <summary>The last fetched config of each version, kept in a file under the persistent data path.</summary>
  public static class LORVARELCache {
    /// <summary>None when the platform gives no persistent data path.</summary>
    public static Option<PathStr> pathFor(CfgVer version) {
      // For version v the file is "{persistentDataPath}/lorvarel-config-cache/{v}.json".
      return Application.persistentDataPath.nonEmptyOpt()
        .map(dir => new PathStr(dir) / "lorvarel-config-cache" / $"{version}.json");
    }

    public static void store(PathStr path, ConfigJsonWithSource cfgSrc, ILog log) {
      try {
        // The cache folder may not exist yet on the first store.
        Directory.CreateDirectory(path.dirname);
        File.WriteAllText(path, Json.Serialize(new Dictionary<string, object> {
          {"fetch-url", cfgSrc.urls.fetchUrl.AbsoluteUri}, {"report-url", cfgSrc.urls.reportUrl.AbsoluteUri},
          {"version", cfgSrc.version.version}, {"json", cfgSrc.json}
        }));
        if (log.isDebug) log.debug($"Config {cfgSrc.version} cached to {path}");
      }
      catch (Exception e) {
        // Any failure, including an unwritable folder, is only logged; the caller gets no signal.
        log.error($"Can't cache config {cfgSrc.version} to {path}: {e.Message}");
      }
    }

    /// <summary>None when nothing is cached there or the file can't be read.</summary>
    public static Option<ConfigJsonWithSource> read(PathStr path, ILog log) {
      if (!File.Exists(path)) return F.none<ConfigJsonWithSource>();
      try {
        // A missing key, a non-string value or text that isn't a JSON object throws here and is
        // caught below.
        var d = (Dictionary<string, object>) Json.Deserialize(File.ReadAllText(path));
        return F.some(new ConfigJsonWithSource(
          new Config.Urls(new Uri((string) d["fetch-url"]), new Uri((string) d["report-url"])),
          new CfgVer((string) d["version"]), (string) d["json"]
        ));
      }
      catch (Exception e) {
        log.error($"Can't read cached config {path}: {e.Message}");
        return F.none<ConfigJsonWithSource>();
      }
    }
  }
}
