// Stands in for the ad SDKs of the networks whose wrappers are missing: no real ad; ads load, show and close over the frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AdSdk {
  public enum AdKind { Banner, Interstitial, Rewarded, Offerwall }

  // A network's session, started with its app key; a real SDK refuses an empty one.
  public class AdSdkSession {
    // Set by the host or a test: how long a load and a shown ad take, and whether the networks have ads to fill.
    public static float loadSeconds = 0.3f, showSeconds = 0.5f;
    public static bool fill = true;
    internal static readonly List<Ad> showingAds = new List<Ad>();
    // What the SDKs show over the game now, for the host to draw.
    public static IReadOnlyList<Ad> showing => showingAds;

    public readonly string network;

    public AdSdkSession(string network, string appKey) {
      if (string.IsNullOrEmpty(appKey)) throw new ArgumentException($"{network}: no app key");
      this.network = network;
    }

    public Ad ad(AdKind kind) { return new Ad(network, kind); }

    // The player closes every shown full screen ad now: a rewarded one counts as not watched to the end.
    public static void closeShowing(bool completed) {
      foreach (var ad in showingAds.ToArray()) if (ad.kind != AdKind.Banner) ad.close(completed);
    }
  }

  public class Ad {
    public readonly string network;
    public readonly AdKind kind;
    public bool loaded { get; private set; }
    public bool loading { get; private set; }
    public bool showing { get; private set; }
    public event Action onLoaded, onFailed;
    // True when the ad ran to its end.
    public event Action<bool> onClosed;
    int generation;

    internal Ad(string network, AdKind kind) {
      this.network = network;
      this.kind = kind;
    }

    // Loads when neither loaded, loading nor showing.
    public void load() {
      if (loaded || loading || showing) return;
      loading = true;
      after(AdSdkSession.loadSeconds, () => {
        loading = false;
        if (AdSdkSession.fill) { loaded = true; onLoaded?.Invoke(); }
        else onFailed?.Invoke();
      });
    }

    // A banner stays loaded and shows until hidden; a full screen ad is used up and closes by itself.
    public bool show() {
      if (!loaded || showing) return false;
      showing = true;
      AdSdkSession.showingAds.Add(this);
      Debug.Log($"{network}: showing {kind} ad");
      if (kind != AdKind.Banner) {
        loaded = false;
        after(AdSdkSession.showSeconds, () => close(true));
      }
      return true;
    }

    public void hide() { if (kind == AdKind.Banner) stopShowing(); }

    // Drops the ad: nothing it had pending reports any more.
    public void release() {
      generation++;
      loaded = loading = false;
      stopShowing();
    }

    internal void close(bool completed) {
      if (!showing) return;
      generation++;
      stopShowing();
      onClosed?.Invoke(completed);
    }

    void stopShowing() {
      showing = false;
      AdSdkSession.showingAds.Remove(this);
    }

    void after(float seconds, Action action) {
      var g = generation;
      AdSdkLoop.after(seconds, () => { if (g == generation) action(); });
    }
  }

  // Runs the SDKs' pending work from the engine's frame loop, in real time.
  internal class AdSdkLoop : MonoBehaviour {
    static AdSdkLoop instance;
    readonly List<KeyValuePair<float, Action>> pending = new List<KeyValuePair<float, Action>>();

    public static void after(float seconds, Action action) {
      if (!instance) {
        // A new run of the engine: nothing from the last one shows.
        AdSdkSession.showingAds.Clear();
        var go = new GameObject("Ad SDK");
        DontDestroyOnLoad(go);
        instance = go.AddComponent<AdSdkLoop>();
      }
      instance.pending.Add(new KeyValuePair<float, Action>(Time.realtimeSinceStartup + seconds, action));
    }

    void Update() {
      var now = Time.realtimeSinceStartup;
      var due = pending.FindAll(p => p.Key <= now);
      pending.RemoveAll(p => p.Key <= now);
      foreach (var p in due) p.Value();
    }
  }
}
