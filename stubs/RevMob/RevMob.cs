// Stands in for the RevMob SDK: a session, banners, fullscreen ads and rewarded videos over the plain ad SDK stand-in; it reports to the listener object by message.
using System.Collections.Generic;
using AdSdk;
using UnityEngine;

public class RevMob {
  readonly string listenerName;
  readonly bool started;

  RevMob(string listenerName, bool started) {
    this.listenerName = listenerName;
    this.started = started;
  }

  // The session starts on the next frame when an app id is given for Android; without it no ad loads.
  public static RevMob Start(Dictionary<string, string> appIds, string gameObjectName) {
    string appId;
    var revmob = new RevMob(gameObjectName, appIds.TryGetValue("Android", out appId) && !string.IsNullOrEmpty(appId));
    if (revmob.started) AdSdkLoop.after(0, () => revmob.report("revmobSessionStarted"));
    return revmob;
  }

  internal void report(string message) {
    foreach (var go in Object.FindObjectsOfType<GameObject>())
      if (go.name == listenerName)
        foreach (var c in go.GetComponents<Component>()) Engine.send(c, message);
  }

  internal Ad load(AdKind kind, string received, string failed) {
    var ad = new Ad("revmob", kind);
    ad.onLoaded += () => report(received);
    if (failed != null) ad.onFailed += () => report(failed);
    if (started) ad.load();
    return ad;
  }

  public RevMobBanner CreateBanner(int x, int y, int w, int h) {
    return new RevMobBanner(load(AdKind.Banner, "revmobBannerReceived", "revmobBannerFailed"));
  }

  public RevMobFullscreen CreateFullscreen() {
    return new RevMobFullscreen(load(AdKind.Interstitial, "revmobFullscreenReceived", "revmobFullscreenFailed"));
  }

  public RevMobFullscreen CreateRewardedVideo() {
    var ad = load(AdKind.Rewarded, "revmobRewardedReceived", null);
    ad.onClosed += _ => report("revmobRewardedFinished");
    return new RevMobFullscreen(ad);
  }
}

public class RevMobBanner {
  readonly Ad ad;
  internal RevMobBanner(Ad ad) { this.ad = ad; }
  public void Show() { ad.show(); }
  public void Hide() { ad.hide(); }
  public void Release() { ad.release(); }
}

public class RevMobFullscreen {
  readonly Ad ad;
  internal RevMobFullscreen(Ad ad) { this.ad = ad; }
  public void Show() { ad.show(); }
  public void ShowRewardedVideo() { ad.show(); }
  public void Release() { ad.release(); }
}
