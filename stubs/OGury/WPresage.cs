// Stands in for OGury's Presage SDK (WPresage): initialisation, the EULA, and interstitials served to a handler over the plain ad SDK stand-in.
using AdSdk;
using UnityEngine;

public static class WPresage {
  public interface IADHandler {
    void OnAdNotFound();
    void OnAdFound();
    void OnAdClosed();
  }

  static bool initialized;

  public static void Initialize() { initialized = true; }

  public static void showEula() { Debug.Log("OGury: EULA shown"); }

  // Finds an ad and shows it at once; without Initialize or an interstitial there is none.
  public static void AdToServe(string type, IADHandler handler) {
    if (!initialized || type != "interstitial") {
      AdSdkLoop.after(0, handler.OnAdNotFound);
      return;
    }
    var ad = new Ad("ogury", AdKind.Interstitial);
    ad.onLoaded += () => {
      handler.OnAdFound();
      ad.show();
    };
    ad.onFailed += handler.OnAdNotFound;
    ad.onClosed += _ => handler.OnAdClosed();
    ad.load();
  }
}
