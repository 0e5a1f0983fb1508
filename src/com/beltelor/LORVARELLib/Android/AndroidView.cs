using UnityEngine;

namespace com.beltelor.LORVARELLib.Android {
  public static class AndroidView {
    const int
      SYSTEM_UI_FLAG_HIDE_NAVIGATION = 0x2, SYSTEM_UI_FLAG_FULLSCREEN = 0x4,
      SYSTEM_UI_FLAG_LAYOUT_STABLE = 0x100, SYSTEM_UI_FLAG_LAYOUT_HIDE_NAVIGATION = 0x200,
      SYSTEM_UI_FLAG_LAYOUT_FULLSCREEN = 0x400, SYSTEM_UI_FLAG_IMMERSIVE_STICKY = 0x1000;

    /// <summary>
    /// Sticky immersive mode: the bars stay hidden until swiped in. stableLayout keeps the layout
    /// as if they were shown. Does nothing off Android.
    /// </summary>
    public static void hideNavigationBar(bool stableLayout) {
      if (Application.platform != RuntimePlatform.Android) return;
      var flags =
        SYSTEM_UI_FLAG_HIDE_NAVIGATION | SYSTEM_UI_FLAG_FULLSCREEN | SYSTEM_UI_FLAG_LAYOUT_HIDE_NAVIGATION
        | SYSTEM_UI_FLAG_LAYOUT_FULLSCREEN | SYSTEM_UI_FLAG_IMMERSIVE_STICKY
        | (stableLayout ? SYSTEM_UI_FLAG_LAYOUT_STABLE : 0);
      var activity = AndroidActivity.activity.java;
      activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
        activity.c<AndroidJavaObject>("getWindow").c<AndroidJavaObject>("getDecorView")
          .Call("setSystemUiVisibility", flags)
      ));
    }
  }
}
