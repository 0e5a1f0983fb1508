// Stands in for Unity's Application, RuntimePlatform, Time, Screen and Debug.
using System;

namespace UnityEngine {
  public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxEditor = 16 }

  public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

  public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, Landscape = 3 }

  public static partial class Application {
    // Set by the host: the editor's play mode by default.
    public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxEditor;
    public static bool isEditor { get; set; } = true;
    public static int targetFrameRate { get; set; } = -1;
    /// <summary>
    /// Unity gives a read-only, per-application data folder; this stub uses the working directory
    /// and lets the host change it.
    /// </summary>
    public static string persistentDataPath { get; set; } = Environment.CurrentDirectory;

    public delegate void LogCallback(string condition, string stackTrace, LogType type);
    // Raised by the Debug log calls, which the exceptions that the frame loop catches go through.
    public static event LogCallback logMessageReceived;
    internal static void logged(string condition, string stackTrace, LogType type) { logMessageReceived?.Invoke(condition, stackTrace, type); }

    /// <summary>
    /// Unity passes the URL to the system to open; this stub only records it in Engine.openedUrls
    /// and prints it.
    /// </summary>
    public static void OpenURL(string url) {
      Engine.openedUrls.Add(url);
      Console.Error.WriteLine("[OpenURL] " + url);
    }
  }

  public static partial class Time {
    internal static float frameTime, frameDelta, fixedTime;
    internal static bool inFixedStep;
    internal static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

    public static float time { get { return inFixedStep ? fixedTime : frameTime; } }
    public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } }
    public static float fixedDeltaTime { get; set; } = 0.02f;
    public static float realtimeSinceStartup { get { return (float) clock.Elapsed.TotalSeconds; } }
    public static int frameCount { get; internal set; }
    public static float timeScale { get; set; } = 1;
  }

  public static partial class Screen {
    // Set by the host.
    public static int width { get; set; } = 1280;
    public static int height { get; set; } = 720;
    public static bool autorotateToLandscapeLeft { get; set; }
    public static bool autorotateToLandscapeRight { get; set; }
    public static bool autorotateToPortrait { get; set; }
    public static bool autorotateToPortraitUpsideDown { get; set; }
    public static int sleepTimeout { get; set; }
  }

  public static class Debug {
    public static void Log(object message) { write(LogType.Log, "", message); }
    public static void LogWarning(object message) { write(LogType.Warning, "Warning: ", message); }
    public static void LogError(object message) { Engine.errors.Add(message?.ToString()); write(LogType.Error, "Error: ", message); }
    public static void LogException(Exception exception) {
      Engine.errors.Add(exception.ToString());
      Console.Error.WriteLine("Error: " + exception);
      Application.logged($"{exception.GetType().Name}: {exception.Message}", exception.StackTrace ?? "", LogType.Exception);
    }

    static void write(LogType type, string level, object message) {
      Console.Error.WriteLine(level + message);
      Application.logged(message?.ToString(), Environment.StackTrace, type);
    }
  }
}
