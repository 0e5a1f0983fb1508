using System;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>Whether the banner is showing after the call.</summary>
  public delegate bool ShowBannerFn();
  public delegate void HideBannerFn();
  /// <summary>Loads a new interstitial where the network needs it.</summary>
  public delegate void RefreshInterstitialFn();
  /// <summary>Whether an interstitial was shown.</summary>
  public delegate Future<bool> ShowInterstitialFn();
  /// <summary>Whether the rewarded ad was watched to the end.</summary>
  public delegate Future<bool> InternalShowIncentivizedFn();

  public class BannerFns {
    public readonly AdNetwork network;
    public readonly ShowBannerFn show;
    public readonly HideBannerFn hide;

    public BannerFns(AdNetwork network, ShowBannerFn show, HideBannerFn hide) {
      this.network = network;
      this.show = show;
      this.hide = hide;
    }
  }

  public class InterstitialFns {
    public readonly AdNetwork network;
    public readonly RefreshInterstitialFn refresh;
    public readonly ShowInterstitialFn show;

    public InterstitialFns(AdNetwork network, RefreshInterstitialFn refresh, ShowInterstitialFn show) {
      this.network = network;
      this.refresh = refresh;
      this.show = show;
    }
  }

  public class IncentivizedFns {
    public readonly AdNetwork network;
    public readonly IRxVal<bool> available;
    public readonly InternalShowIncentivizedFn show;

    public IncentivizedFns(AdNetwork network, IRxVal<bool> available, InternalShowIncentivizedFn show) {
      this.network = network;
      this.available = available;
      this.show = show;
    }
  }

  /// <summary>
  /// Either the game shows its own offerwall button, or the network's SDK shows its own and the game
  /// only turns it on and off.
  /// </summary>
  public class LorvarelOfferwall {
    public readonly Either<GameHandledOfferwallFns, SdkHandledOfferwallFns> fns;

    public LorvarelOfferwall(Either<GameHandledOfferwallFns, SdkHandledOfferwallFns> fns) { this.fns = fns; }

    public LorvarelOfferwall withFns(Either<GameHandledOfferwallFns, SdkHandledOfferwallFns> fns) =>
      new LorvarelOfferwall(fns);
  }

  public class GameHandledOfferwallFns {
    public readonly AdNetwork network;
    public readonly IRxVal<bool> isReady;
    public readonly Action show;

    public GameHandledOfferwallFns(AdNetwork network, IRxVal<bool> isReady, Action show) {
      this.network = network;
      this.isReady = isReady;
      this.show = show;
    }
  }

  public class SdkHandledOfferwallFns {
    public readonly AdNetwork network;
    public readonly Action enable, disable;

    public SdkHandledOfferwallFns(AdNetwork network, Action enable, Action disable) {
      this.network = network;
      this.enable = enable;
      this.disable = disable;
    }

    public void setEnabled(bool enabled) {
      if (enabled) enable();
      else disable();
    }
  }

  /// <summary>What a network tells the game beyond its ads; no network here tells anything.</summary>
  public class AdNetworkSignals {
    public static readonly AdNetworkSignals empty = new AdNetworkSignals();
  }
}
