/*
 * Wraps the Android activity object; telephonyManager asks it for the "phone" system service on
 * each access.
 */
using UnityEngine;

namespace com.beltelor.LORVARELLib.Android.Bindings {
  public class Activity {
    public readonly AndroidJavaObject java;

    public Activity(AndroidJavaObject java) { this.java = java; }

    public TelephonyManager telephonyManager =>
      new TelephonyManager(java.c<AndroidJavaObject>("getSystemService", "phone"));
  }
}
