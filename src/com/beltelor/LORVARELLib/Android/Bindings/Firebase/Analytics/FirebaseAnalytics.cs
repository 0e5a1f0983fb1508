/*
 * Sends analytics to Firebase on Android through the Java bridge. The single instance is made on
 * first use from the current activity, and each call passes straight to the Java object.
 */
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Android.Bindings.Firebase.Analytics {
  /// <summary>The Firebase Analytics SDK of the app, through the Java bridge (Android only).</summary>
  public class FirebaseAnalytics {
    static FirebaseAnalytics _instance;
    /// <summary>
    /// Created lazily, so the activity must be available at the first access.
    /// </summary>
    public static FirebaseAnalytics instance => _instance ?? (_instance = new FirebaseAnalytics(Droid.csjo(
      Droid.javaClass("com.google.firebase.analytics.FirebaseAnalytics"), "getInstance", AndroidActivity.activity.java
    )));

    readonly AndroidJavaObject java;

    FirebaseAnalytics(AndroidJavaObject java) { this.java = java; }

    public void setUserId(FirebaseUserId userId) { java.Call("setUserId", userId.id); }

    public void setSessionTimeoutDuration(Duration duration) {
      // Java takes a long here; the int milliseconds are widened.
      java.Call("setSessionTimeoutDuration", (long) duration.millis);
    }

    public void logEvent(FirebaseEvent evt) {
      var bundle = new AndroidJavaObject("android.os.Bundle");
      foreach (var kv in evt.parameters) {
        Fn<string, object, Unit> put = (method, value) => { bundle.Call(method, kv.Key, value); return F.unit; };
        // Each value goes in with the Bundle method for its kind: string, long or double.
        kv.Value.fold(s => put("putString", s), l => put("putLong", l), d => put("putDouble", d));
      }
      java.Call("logEvent", evt.name, bundle);
    }
  }
}
