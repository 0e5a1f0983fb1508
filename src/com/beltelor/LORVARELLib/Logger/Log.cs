/*
 * Every static Log call forwards to one private UnityLog, which checks its level and then writes
 * to Unity's console with a bracketed prefix, warnings through LogWarning and errors through
 * LogError.
 */
using System;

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
    /// <summary>
    /// A level passes its own messages and those listed before it, so the default INFO writes info,
    /// warn and error but not debug or verbose, and NONE writes nothing.
    /// </summary>
    public enum Level : byte { NONE, ERROR, WARN, INFO, DEBUG, VERBOSE }

    static readonly UnityLog unityLog = new UnityLog();
    public static ILog defaultLogger => unityLog;

    public static bool isVerbose => unityLog.isVerbose;
    public static bool isDebug => unityLog.isDebug;
    public static bool isInfo => unityLog.isInfo;
    /// <summary>
    /// ILog has no warn check, so this reads the level directly.
    /// </summary>
    public static bool isWarn => unityLog.level >= Level.WARN;

    public static void verbose(string msg) { unityLog.verbose(msg); }
    public static void rdebug(string msg) { unityLog.debug(msg); }
    /// <summary>
    /// A null msg becomes a null string, which concatenation treats as empty, so only the prefix is
    /// written.
    /// </summary>
    public static void info(object msg) { unityLog.info(msg?.ToString()); }
    public static void warn(string msg) { unityLog.warn(msg); }
    public static void error(string msg) { unityLog.error(msg); }
    public static void error(Exception e) { unityLog.error(exToStr(e)); }
    public static void error(string msg, Exception e) { unityLog.error(msg + "\n" + exToStr(e)); }

    /// <summary>
    /// Gives "null" for a null exception, so the error overloads do not throw on it.
    /// </summary>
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
      public void error(string msg) { if (level >= Level.ERROR) UnityEngine.Debug.LogError("[ERROR] " + msg); }
    }
  }
}
