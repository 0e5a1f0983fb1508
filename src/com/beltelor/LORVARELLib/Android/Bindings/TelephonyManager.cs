/*
 * Reads the phone's country from Android's telephony service, preferring the SIM's and falling
 * back to the network's except on CDMA phones.
 */
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Android.Bindings {
  public class TelephonyManager {
    const int PHONE_TYPE_CDMA = 2;

    readonly AndroidJavaObject java;

    public TelephonyManager(AndroidJavaObject java) { this.java = java; }

    /// <summary>
    /// An empty string from Java counts as no country.
    /// </summary>
    public Option<string> simCountryIso => java.c<string>("getSimCountryIso").nonEmptyOpt();
    public Option<string> networkCountryIso => java.c<string>("getNetworkCountryIso").nonEmptyOpt();
    /// <summary>
    /// Compared with the CDMA value to decide whether the network fallback is used.
    /// </summary>
    public int phoneType => java.c<int>("getPhoneType");

    /// <summary>The SIM's country, else the network's, which CDMA phones do not report reliably.</summary>
    public Option<string> phoneCountryIso =>
      simCountryIso || (phoneType != PHONE_TYPE_CDMA ? networkCountryIso : Option<string>.None);
  }
}
