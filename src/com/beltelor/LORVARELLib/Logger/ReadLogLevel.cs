using System;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Logger {
  /// <summary>The log level set in the "log-level" pref by name ("DEBUG", ...); None when unset or unknown.</summary>
  public static class ReadLogLevel {
    public static readonly PrefVal<Option<Log.Level>> level = PrefVal.player.custom(
      "log-level", F.none<Log.Level>(),
      l => l.fold("", _ => _.ToString()),
      s => {
        Log.Level l;
        return Enum.TryParse(s, true, out l) && Enum.IsDefined(typeof(Log.Level), l) ? F.some(l) : F.none<Log.Level>();
      }
    );
  }
}
