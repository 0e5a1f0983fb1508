/*
 * Connects an error handler to Unity's log: only Error and Exception entries reach it, with their
 * message and stack trace.
 */
using UnityEngine;

namespace com.beltelor.LORVARELLib.Logger.Reporting {
  public static class ErrorReporter {
    public struct AppInfo {
      public readonly string bundleIdentifier, productVersion;

      public AppInfo(string bundleIdentifier, string productVersion) {
        this.bundleIdentifier = bundleIdentifier;
        this.productVersion = productVersion;
      }
    }

    public delegate void OnError(string message, string backtrace);

    /// <summary>The handler gets every error and exception that the engine logs.</summary>
    public static void registerToUnity(OnError onError) {
      Application.logMessageReceived += (message, backtrace, type) => {
        if (type != LogType.Error && type != LogType.Exception) return;
        // A throwing handler is logged as a warning, which the filter above skips, so a failing
        // reporter cannot report its own failure in a loop.
        try { onError(message, backtrace); }
        catch (System.Exception e) { Log.warn("Error reporter failed: " + e); }
      };
    }
  }
}
