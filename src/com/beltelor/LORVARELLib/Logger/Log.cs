using System;
using com.beltelor.LORVARELLib.Logger.Reporting;

namespace com.beltelor.LORVARELLib.Logger {
  public interface ILog {
    Log.Level level { get; set; }
    bool isVerbose { get; }
    bool isDebug { get; }
    bool isInfo { get; }
    void verbose(string msg);
    void debug(string msg);
    void info(string msg);
    void error(string msg);
  }

  /// <summary>Static access to the default logger, which writes through Unity's Debug.</summary>
  public static class Log {
    public enum Level : byte { NONE, ERROR, WARN, INFO, DEBUG, VERBOSE }

    static readonly UnityLog unityLog = new UnityLog();
    public static ILog defaultLogger => unityLog;

    /// <summary>Handlers of ErrorReporter.registerToUnity: every error logged goes to them.</summary>
    internal static event ErrorReporter.OnError errorLogged;

    public static bool isVerbose => unityLog.isVerbose;
    public static bool isDebug => unityLog.isDebug;
    public static bool isInfo => unityLog.isInfo;
    public static bool isWarn => unityLog.level >= Level.WARN;

    public static void verbose(string msg) { unityLog.verbose(msg); }
    public static void rdebug(string msg) { unityLog.debug(msg); }
    public static void info(object msg) { unityLog.info(msg?.ToString()); }
    public static void warn(string msg) { unityLog.warn(msg); }
    public static void error(string msg) { unityLog.error(msg); }
    public static void error(Exception e) { unityLog.error(exToStr(e), $"{e.GetType().Name}: {e.Message}", e.StackTrace); }
    public static void error(string msg, Exception e) {
      unityLog.error(msg + "\n" + exToStr(e), $"{msg}: {e.GetType().Name}: {e.Message}", e.StackTrace);
    }

    public static string exToStr(Exception e) { return e == null ? "null" : e.ToString(); }

    class UnityLog : ILog {
      public Level level { get; set; } = Level.INFO;
      public bool isVerbose => level >= Level.VERBOSE;
      public bool isDebug => level >= Level.DEBUG;
      public bool isInfo => level >= Level.INFO;

      public void verbose(string msg) { if (isVerbose) UnityEngine.Debug.Log("[VERBOSE] " + msg); }
      public void debug(string msg) { if (isDebug) UnityEngine.Debug.Log("[DEBUG] " + msg); }
      public void info(string msg) { if (isInfo) UnityEngine.Debug.Log("[INFO] " + msg); }
      public void warn(string msg) { if (level >= Level.WARN) UnityEngine.Debug.LogWarning("[WARN] " + msg); }
      public void error(string msg) { error(msg, msg, Environment.StackTrace); }

      public void error(string shown, string message, string backtrace) {
        if (level < Level.ERROR) return;
        UnityEngine.Debug.LogError("[ERROR] " + shown);
        try { errorLogged?.Invoke(message, backtrace ?? ""); }
        catch (Exception e) { warn("Error reporter failed: " + e); }
      }
    }
  }
}
