using com.beltelor.LORVARELLib.Android.Bindings;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Android {
  /// <summary>The game's activity and its package. Only usable on Android: elsewhere the bridge throws.</summary>
  public static class AndroidActivity {
    public static Activity current => new Activity(
      Droid.javaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity")
    );
    public static Activity activity => current;

    public static string packageName => current.java.c<string>("getPackageName");

    static AndroidJavaObject packageInfo =>
      current.java.c<AndroidJavaObject>("getPackageManager").c<AndroidJavaObject>("getPackageInfo", packageName, 0);
    public static string versionName => packageInfo.Get<string>("versionName");
    public static int versionCode => packageInfo.Get<int>("versionCode");

    /// <summary>The referrer query string that the install referrer receiver stored, if any.</summary>
    public static Option<string> installReferrer =>
      current.java.c<AndroidJavaObject>("getSharedPreferences", "install_referrer", 0)
        .c<string>("getString", "referrer", "").nonEmptyOpt();
  }
}
