using System;
using com.beltelor.LORVARELLib.Threads;

namespace com.beltelor.LORVARELLib.Android.Ads {
  public static class BaseAdListener {
    /// <summary>Runs an ad SDK's callback, which may come on a Java thread, on the main thread; null is skipped.</summary>
    public static void invoke(Action action) {
      if (action != null) OnMainThread.run(action);
    }
  }
}
