using UnityEngine;

namespace com.beltelor.LORVARELLib.Utilities {
  public enum AppTargetPlatform { Android, iOS, Other }

  public static class AppUtils {
    public static AppTargetPlatform targetPlatform {
      get {
        switch (Application.platform) {
          case RuntimePlatform.Android: return AppTargetPlatform.Android;
          case RuntimePlatform.IPhonePlayer: return AppTargetPlatform.iOS;
          // The editor plays for the build's target (Unity defines it, UNITY_ANDROID): these builds are Android's.
          default: return Application.isEditor ? AppTargetPlatform.Android : AppTargetPlatform.Other;
        }
      }
    }
  }
}
