/*
 * Checks the app's license with the Google Play licensing service over an Android service binding.
 * The static constructor binds to the service, and a ServiceConnection publishes the bound
 * interface through a reactive value. check either queries that interface at once or, when it
 * isn't bound yet, waits for it within the same time budget. Each query sends a random nonce along
 * with a ResultListener whose callback turns the reply into a Response. A timeout on that listener
 * or on the wait completes the returned future with a TimeoutException.
 */
using System;
using System.Security.Cryptography;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Android.Bindings;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Reactive.binding;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Threads;
using JetBrains.Annotations;
using UnityEngine;
using Activity = com.beltelor.LORVARELLib.Android.Bindings.Activity;
using TimeoutException = com.beltelor.LORVARELLib.Data.TimeoutException;

namespace com.beltelor.LORVARELGame.Android {
  // http://developer.android.com/guide/market/billing/billing_admin.html#testing-lvl
  public static class LVLService {
    public static Future<Try<Response>> check(float timeoutS) {
      // The connection and result callbacks below post their updates through OnMainThread.run.
      OnMainThread.init();
      return lvlService.value.fold(() => noServiceYet(timeoutS), s => check(s, timeoutS));
    }

    #region Implementation

    /// <summary>
    /// Static field initializers run before the static constructor body, so this constant is
    /// already read when bindService uses it.
    /// </summary>
    private static readonly int BIND_AUTO_CREATE = 
      Droid.javaClass("android.content.Context").GetStatic<int>("BIND_AUTO_CREATE");

    static LVLService() {
      try {
        var activity = AndroidActivity.activity;
        packageName = AndroidActivity.packageName;
        versionCode = AndroidActivity.versionCode.ToString();
        Log.rdebug("Binding to LVL service.");
        var ls = new ServiceConnection();
        activity.java.c<bool>(
          "bindService", Droid.intent("com.android.vending.licensing.ILicensingService"),
          ls, BIND_AUTO_CREATE
        );
        lvlService = ls.service;
      }
      catch (Exception e) {
        Log.error("Error while initializing LVL: " + e);
      }
    }

    /// <summary>
    /// nonce, packageName and versionCode are filled in on this side; only responseCode, signedData
    /// and signature come from the service callback.
    /// </summary>
    public struct Response {
      public readonly int responseCode;
      public readonly long nonce;
      public readonly string packageName;
      public readonly string versionCode;

      public readonly string signedData;
      public readonly string signature;

      public Response(int responseCode, long nonce, string packageName, string versionCode, 
        string signedData, string signature) : this() {
        this.responseCode = responseCode;
        this.nonce = nonce;
        this.packageName = packageName;
        this.versionCode = versionCode;
        this.signedData = signedData;
        this.signature = signature;
      }

      public override string ToString() {
        return string.Format(
          "responseCode: {0}, nonce: {1}, packageName: {2}, ", responseCode, nonce, packageName
        ) + string.Format(
          "versionCode: {0}, signedData: {1}, signature: {2}", versionCode, signedData, signature
        );
      }
    }

    public class ServiceConnection : JavaProxy {
      private readonly IRxRef<Option<AndroidJavaObject>> _service =
        RxRef.a(F.none<AndroidJavaObject>());
      public IRxVal<Option<AndroidJavaObject>> service { get { return _service; } }

      public ServiceConnection() : base("android.content.ServiceConnection") { }

      public void onServiceConnected(AndroidJavaObject name, AndroidJavaObject service) {
        // Service callbacks arrive from the Java side; the lock serialises them, and the value
        // itself is changed on the main thread.
        lock (_service) {
          if (Log.isDebug) Log.rdebug("ServiceConnection connected: " + name);
          var asInterface = Droid.csjo(
            Droid.javaClass("com.google.android.vending.licensing.ILicensingService$Stub"),
            "asInterface", service
          );
          OnMainThread.run(() => _service.value = F.some(asInterface));
        }
      }

      public void onServiceDisconnected(AndroidJavaObject name) {
        lock (_service) {
          if (Log.isDebug) Log.rdebug("ServiceConnection disconnected: " + name);
          OnMainThread.run(() => _service.value = F.none<AndroidJavaObject>());
        }
      }

      [PublicAPI]
      public int hashCode() { return GetHashCode(); }
    }

    public class ResultListener : JavaProxy {
      /// <summary>
      /// The left Duration side is what check maps to a TimeoutException.
      /// </summary>
      public Future<Either<Duration, Response>> response { get; private set; }

      private readonly Promise<Response> responsePromise;
      private readonly long nonce;
      
      public ResultListener(long nonce, float timeoutS)
      :base("com.google.android.vending.licensing.ILicenseResultListener") {
        this.nonce = nonce;
        response = Future<Response>.async(out responsePromise).timeout(timeoutS);
      }

      [UsedImplicitly]
      public void verifyLicense(int responseCode, string signedData, string signature) {
        OnMainThread.run(() => responsePromise.tryComplete(new Response(responseCode, nonce, LVLService.packageName, LVLService.versionCode, signedData, signature)));
      }
    }

    #endregion

    private static readonly IRxVal<Option<AndroidJavaObject>> lvlService; 
    private static readonly string packageName;
    private static readonly string versionCode;
    private static readonly RandomNumberGenerator nonceRng = RandomNumberGenerator.Create();

    /// <summary>
    /// The shared generator is locked around each read. Only four bytes are used, so the nonce is a
    /// sign-extended 32-bit value; for example, bytes FF FF FF FF give -1.
    /// </summary>
    private static long nextNonce() {
      var bytes = new byte[4];
      lock (nonceRng) nonceRng.GetBytes(bytes);
      return BitConverter.ToInt32(bytes, 0);
    }

    private static Future<Try<Response>> check(AndroidJavaObject service, float timeoutS) {
      Log.rdebug("Checking with LVL service");
      var nonce = nextNonce();
      var listener = new ResultListener(nonce, timeoutS);
      var androidListener = Droid.javaObject(
        "com.google.android.vending.licensing.ResultListener", listener
      );

      return Future<Try<Response>>.async(p => {
        // The listener is hooked before checkLicense is called; if the call throws, the future
        // completes with that exception instead.
        listener.response.onComplete(e => p.complete(e.toTry(t => new TimeoutException(t, "Timed out"))));
        try {
          service.Call(
            "checkLicense", nonce, packageName, androidListener
          );
        }
        catch (Exception e) { p.completeError(e); }
      });
    }

    private static Future<Try<Response>> noServiceYet(float timeoutS) {
      if (Log.isDebug) Log.rdebug(string.Format("Waiting for LVL service for {0}", timeoutS));
      var startTime = DateTime.Now;
      return Future<Try<Response>>.async(p => {
        ISubscription subscription = null;
        // each runs only for a bound service, so a disconnect that sets none does nothing here.
        subscription = lvlService.subscribe(opt => opt.each(service => {
          if (Log.isDebug) Log.rdebug(string.Format(
            "LVL service appeared @ {0}", DateTime.Now
          ));
          // Despite its name this is the elapsed time: with timeoutS 10 and the service appearing
          // after 3 s, check gets 7 s.
          var leftS = (float) (DateTime.Now - startTime).TotalSeconds;
          var future = check(service, timeoutS - leftS);
          future.onComplete(t => { subscription.unsubscribe(); p.tryComplete(t); });
        }));
        // Both this delayed path and the service path finish the same promise through the try-
        // variants.
        ASync.WithDelay(timeoutS, () => {
          subscription.unsubscribe();
          p.tryCompleteError(new TimeoutException(Duration.fromSeconds(timeoutS), "Couldn't get a hold of LVL service"));
        });
      });
    }
  }
}
