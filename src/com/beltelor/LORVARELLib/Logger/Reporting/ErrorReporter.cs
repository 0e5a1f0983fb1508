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

    /// <summary>
    /// The engine stand-in has no log-message callback, so the handler gets the errors that go
    /// through Log's error path.
    /// </summary>
    public static void registerToUnity(OnError onError) { Log.errorLogged += onError; }
  }
}
