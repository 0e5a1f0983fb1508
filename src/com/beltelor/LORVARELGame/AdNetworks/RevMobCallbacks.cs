/*
 * Bridges the RevMob SDK's messages into the game. Each message method pushes onto its own stream,
 * and the session start message completes a future created together with this object.
 */
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>Receives the RevMob SDK's messages, sent to this object by name.</summary>
  public class RevMobCallbacks : MonoBehaviour {
    readonly Subject<Unit>
      _bannerReceived = new Subject<Unit>(), _bannerFailed = new Subject<Unit>(),
      _interstitialReceived = new Subject<Unit>(), _interstitialFailed = new Subject<Unit>(),
      _incentivizedReceived = new Subject<Unit>(), _incentivizedFinished = new Subject<Unit>();
    /// <summary>
    /// revmobSessionStarted completes this promise; sessionStarted is its read side.
    /// </summary>
    Promise<Unit> sessionPromise;

    public Future<Unit> sessionStarted { get; }
    public IObservable<Unit> bannerReceived => _bannerReceived;
    public IObservable<Unit> bannerFailed => _bannerFailed;
    public IObservable<Unit> interstitialReceived => _interstitialReceived;
    public IObservable<Unit> interstitialFailed => _interstitialFailed;
    public IObservable<Unit> incentivizedReceived => _incentivizedReceived;
    public IObservable<Unit> incentivizedFinished => _incentivizedFinished;

    /// <summary>
    /// The future is made in the constructor, so it exists before any message arrives.
    /// </summary>
    public RevMobCallbacks() { sessionStarted = Future<Unit>.async(out sessionPromise); }

    void revmobSessionStarted() { sessionPromise.tryComplete(F.unit); }
    void revmobBannerReceived() { _bannerReceived.push(F.unit); }
    void revmobBannerFailed() { _bannerFailed.push(F.unit); }
    /// <summary>
    /// Fullscreen messages feed the interstitial streams, and rewarded messages feed the
    /// incentivized ones.
    /// </summary>
    void revmobFullscreenReceived() { _interstitialReceived.push(F.unit); }
    void revmobFullscreenFailed() { _interstitialFailed.push(F.unit); }
    void revmobRewardedReceived() { _incentivizedReceived.push(F.unit); }
    void revmobRewardedFinished() { _incentivizedFinished.push(F.unit); }
  }
}
