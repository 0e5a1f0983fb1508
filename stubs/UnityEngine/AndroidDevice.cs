// Stands in for the Android device behind Unity's Java bridge: the Java classes the code names, written in C#. It has no country, no known location, no install referrer, and a Play licensing service that answers every check NOT_LICENSED.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {
  /// <summary>
  /// Maps the Java class names that the game reaches through Unity's Java bridge to C# classes that
  /// imitate them, sharing static package name, version code and one licensing service. Callbacks
  /// go through post onto pool threads. bindService hands the licensing service to a
  /// ServiceConnection proxy, and checkLicense then answers a ResultListener on another thread.
  /// </summary>
  public static class AndroidDevice {
    public static string packageName = "com.beltelor.LORVARELGame", versionName = "1.0";
    public static int versionCode = 1;
    public static readonly LicensingService licensing = new LicensingService();

    internal static readonly Dictionary<string, Type> classes = new Dictionary<string, Type> {
      {"com.unity3d.player.UnityPlayer", typeof(UnityPlayer)},
      {"android.content.Context", typeof(Context)},
      {"android.content.Intent", typeof(Intent)},
      {"android.os.Bundle", typeof(Bundle)},
      {"com.google.android.vending.licensing.ILicensingService$Stub", typeof(LicensingStub)},
      {"com.google.android.vending.licensing.ResultListener", typeof(ResultListener)},
      {"com.google.firebase.analytics.FirebaseAnalytics", typeof(FirebaseAnalytics)},
      {"com.beltelor.LORVARELGame.LORVARELBridge", typeof(GameBridge)}
    };

    /// <summary>Android calls back on its own threads (main looper, binder), never on Unity's.</summary>
    static void post(Action a) { Task.Run(a); }

    static AndroidJavaException javaEx(string cls, string msg) { return new AndroidJavaException(cls + ": " + msg); }

    class UnityPlayer { public static readonly Activity currentActivity = new Activity(); }

    class Context { public const int BIND_AUTO_CREATE = 1; }

    class Activity : Context {
      readonly Dictionary<string, SharedPreferences> prefs = new Dictionary<string, SharedPreferences>();
      readonly Window window = new Window();

      public string getPackageName() { return packageName; }
      public PackageManager getPackageManager() { return new PackageManager(); }
      public object getSystemService(string name) { return name == "phone" ? new TelephonyManager() : null; }
      public Window getWindow() { return window; }
      /// <summary>
      /// Android runs the runnable on its one UI thread in posting order, or at once if already on
      /// it. This stub hands it to the thread pool instead, so runnables can run concurrently and
      /// out of order.
      /// </summary>
      public void runOnUiThread(AndroidJavaRunnable r) { post(() => r()); }

      public SharedPreferences getSharedPreferences(string name, int mode) {
        lock (prefs) {
          SharedPreferences p;
          if (!prefs.TryGetValue(name, out p)) prefs[name] = p = new SharedPreferences();
          return p;
        }
      }

      /// <summary>Only the licensing service is installed; other intents bind to nothing.</summary>
      public bool bindService(Intent service, AndroidJavaProxy conn, int flags) {
        if (conn.javaInterface != "android.content.ServiceConnection")
          throw javaEx("java.lang.ClassCastException", conn.javaInterface);
        if (service.action != LicensingService.ACTION || (flags & BIND_AUTO_CREATE) == 0) return false;
        post(() => conn.invoke("onServiceConnected", new ComponentName(service.action), licensing));
        return true;
      }
    }

    class ComponentName {
      readonly string name;
      public ComponentName(string name) { this.name = name; }
      public override string ToString() { return "ComponentInfo{" + name + "}"; }
    }

    class PackageManager {
      public PackageInfo getPackageInfo(string name, int flags) {
        // Any name other than the game's own package throws here, whereas a real PackageManager
        // also finds other installed packages.
        if (name != packageName) throw javaEx("android.content.pm.PackageManager$NameNotFoundException", name);
        return new PackageInfo { versionName = versionName, versionCode = versionCode };
      }
    }

    class PackageInfo {
      public string versionName;
      public int versionCode;
    }

    class TelephonyManager {
      /// <summary>
      /// Both country methods return fixed empty strings, where a real TelephonyManager gives the
      /// SIM's or the network's country code.
      /// </summary>
      public string getSimCountryIso() { return ""; }
      public string getNetworkCountryIso() { return ""; }
      public int getPhoneType() { return 1; }
    }

    class SharedPreferences {
      readonly Dictionary<string, string> values = new Dictionary<string, string>();
      public string getString(string key, string defValue) {
        string v;
        lock (values) return values.TryGetValue(key, out v) ? v : defValue;
      }
    }

    class Window {
      readonly View decorView = new View();
      public View getDecorView() { return decorView; }
    }

    class View {
      int systemUiVisibility;
      public void setSystemUiVisibility(int visibility) { systemUiVisibility = visibility; }
    }

    class Intent {
      public readonly string action;
      public Intent(string action) { this.action = action; }
    }

    class Bundle {
      readonly Dictionary<string, object> values = new Dictionary<string, object>();
      public void putString(string key, string value) { values[key] = value; }
      public void putLong(string key, long value) { values[key] = value; }
      public void putDouble(string key, double value) { values[key] = value; }
    }

    class FirebaseAnalytics {
      static readonly FirebaseAnalytics instance = new FirebaseAnalytics();
      readonly List<KeyValuePair<string, Bundle>> events = new List<KeyValuePair<string, Bundle>>();
      string userId;
      long sessionTimeoutMs = 1800000;

      public static FirebaseAnalytics getInstance(Context context) { return instance; }
      public void setUserId(string id) { userId = id; }
      public void setSessionTimeoutDuration(long milliseconds) { sessionTimeoutMs = milliseconds; }
      public void logEvent(string name, Bundle parameters) {
        lock (events) events.Add(new KeyValuePair<string, Bundle>(name, parameters));
      }
    }

    /// <summary>The game's own Android side: the device knows no location.</summary>
    class GameBridge {
      public static string countryCodeFromLastKnownLocation() { return null; }
    }

    class LicensingStub {
      public static LicensingService asInterface(object binder) {
        var s = binder as LicensingService;
        if (s == null) throw javaEx("java.lang.ClassCastException", "not a licensing service binder");
        return s;
      }
    }

    public class ResultListener {
      readonly AndroidJavaProxy listener;

      public ResultListener(AndroidJavaProxy listener) {
        if (listener.javaInterface != "com.google.android.vending.licensing.ILicenseResultListener")
          throw javaEx("java.lang.ClassCastException", listener.javaInterface);
        this.listener = listener;
      }

      public void verifyLicense(int responseCode, string signedData, string signature) {
        listener.invoke("verifyLicense", responseCode, signedData, signature);
      }
    }

    /// <summary>
    /// The Play licensing service with its licence server: every reply is NOT_LICENSED, signed
    /// with a key pair of its own. It never signs or sends a LICENSED reply.
    /// </summary>
    public class LicensingService {
      public const string ACTION = "com.android.vending.licensing.ILicensingService";
      public const int NOT_LICENSED = 1;

      readonly RSA key = RSA.Create(2048);
      readonly string userId = Guid.NewGuid().ToString("N");

      /// <summary>For tests: the X.509 public key of the key pair that replies are signed with.</summary>
      public byte[] publicKey => key.ExportSubjectPublicKeyInfo();

      /// <summary>For tests: answers the next check with (code, signedData, signature) made from its nonce and package.</summary>
      public Func<long, string, Tuple<int, string, string>> nextReply;

      /// <summary>For tests: the base64 SHA1withRSA signature of a reply.</summary>
      public string sign(string signedData) {
        refuseLicensed(signedData);
        return Convert.ToBase64String(
          key.SignData(Encoding.UTF8.GetBytes(signedData), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1)
        );
      }

      public void checkLicense(long nonce, string packageName, ResultListener listener) {
        var reply = nextReply ?? ((n, p) => {
          var data = $"{NOT_LICENSED}|{n}|{p}|{versionCode}|{userId}|{DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()}";
          return Tuple.Create(NOT_LICENSED, data, sign(data));
        });
        nextReply = null;
        var r = reply(nonce, packageName);
        refuseLicensed(r.Item2);
        post(() => listener.verifyLicense(r.Item1, r.Item2, r.Item3));
      }

      /// <summary>The response code is the first '|' field of the signed data; 0 is LICENSED.</summary>
      static void refuseLicensed(string signedData) {
        int code;
        var field = signedData.Split(':')[0].Split('|')[0];
        if (int.TryParse(field, NumberStyles.Integer, CultureInfo.InvariantCulture, out code) && code == 0)
          throw javaEx("java.lang.SecurityException", "the licence server stand-in grants no licence");
      }
    }
  }
}
