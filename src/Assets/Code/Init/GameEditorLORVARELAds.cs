/*
 * Implements LORVARELAds without an ad network. Interstitial and incentivized ads are answered
 * through a Yes/No question dialog from the DialogFactory, banners never show, and the offerwall
 * resolves to None. Whenever the debug console is shown, commands are registered to read the
 * interstitial flag and the incentivized-availability flag and to set each one to every value in
 * bools, so both paths can be switched at runtime.
 */
using System.Collections.Immutable;
using Assets.Code.Screens.Factories;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using Object = UnityEngine.Object;
using static com.beltelor.LORVARELLib.Components.DebugConsole.DConsole;

namespace Assets.Code.Init {
  public class GameEditorLORVARELAds : LORVARELAds {
    readonly DialogFactory factory;

    public GameEditorLORVARELAds(DialogFactory factory) {
      this.factory = factory;
      instance.onShow += dc => {
        var registrar = dc.registrarFor("GameEditorLORVARELAds");
        registrar.register($"{nameof(hasInterstitial)}?", () => hasInterstitial);
        foreach (var b in bools) registrar.register($"{nameof(hasInterstitial)}={b}", () => hasInterstitial = b);
        registrar.register($"{nameof(_incentivizedAdAvailable)}?", () => _incentivizedAdAvailable);
        foreach (var b in bools) registrar.register($"{nameof(_incentivizedAdAvailable)}={b}", () => _incentivizedAdAvailable.value = b);
      };
    }
    public IRxVal<bool> interstitialLoading { get; } = RxRef.a(false);
    public AdNetworkSignals signals { get; } = AdNetworkSignals.empty;
    /// <summary>
    /// With hasInterstitial false the result is an immediate None. Otherwise it completes when the
    /// question is answered, with TestNetwork for a true answer and None for a false one.
    /// </summary>
    public Future<Option<AdNetwork>> showInterstitial() {
      if (!hasInterstitial) return Future.successful(F.none<AdNetwork>());
      return factory.createQuestion("Interstitial shown?", "Yes", "No").map(b => b.opt(AdNetwork.TestNetwork));
    }

    /// <summary>
    /// Starts true, so incentivized ads count as available until toggled from the console.
    /// </summary>
    readonly IRxRef<bool> _incentivizedAdAvailable = RxRef.a(true);
    bool hasInterstitial = true;
    public IRxVal<bool> incentivizedAdAvailable => _incentivizedAdAvailable;

    /// <summary>
    /// Always Some. The inner future completes with the answer to the dialog.
    /// </summary>
    public Option<Future<bool>> showIncentivized() => 
      factory.createQuestion("Incentivized ad fully shown?", "Yes", "No").some();

    public bool showBanner() => false;
    public void hideBanner() { }
    public bool networkInitialized(AdNetwork network) => false;
    public void suicide() { }
    public bool suicided => false;
    public Future<Option<LorvarelOfferwall>> offerwall => Future.successful(F.none<LorvarelOfferwall>());
  }
}
