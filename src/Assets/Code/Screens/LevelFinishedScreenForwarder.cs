/*
 * Picks the level finished screen for the world, advanced or normal, and connects it to the
 * forwarder. The screen's interstitial and incentivized ad requests flow out through the
 * forwarder's subjects, and the forwarder's incentive flag flows into the screen. refresh hands
 * the results straight to the current screen.
 */
using Assets.Code.Currency;
using Assets.Code.Models;
using Assets.Code.Screens.Forwarded;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens {
  /// <summary>The level finished screen of the selected world: the Advanced one for advanced worlds.</summary>
  public class LevelFinishedScreenForwarder : ScreenForwarder<LevelFinishedScreenBase> {
    [SerializeField] LevelFinishedScreenBase normal, advanced;

    readonly Subject<Unit> _showInterstitial = new Subject<Unit>();
    public IObservable<Unit> showInterstitial => _showInterstitial;
    /// <summary>
    /// The screen's promise passes through unchanged, so whoever handles the request completes the
    /// same promise the screen waits on.
    /// </summary>
    readonly Subject<Promise<Option<Future<bool>>>> _showIncentivized = new Subject<Promise<Option<Future<bool>>>>();
    public IObservable<Promise<Option<Future<bool>>>> showIncentivized => _showIncentivized;
    public readonly RxRef<bool> availableIncentive = new RxRef<bool>(false);

    protected override LevelFinishedScreenBase getScreen(WorldModel world) => world.isAdvanced ? advanced : normal;

    protected override void initScreen() {
      var screen = currentScreen;
      screen.showInterstitial.subscribe(_showInterstitial.push);
      screen.showIncentivized.subscribe(_showIncentivized.push);
      // Each change of the forwarder's flag is copied into the current screen's own flag.
      availableIncentive.subscribe(available => screen.availableIncentive.value = available);
    }

    protected override string screenName => "Level Finished";

    /// <summary>
    /// Needs a current screen. The advanced result and the currency manager are optional.
    /// </summary>
    public void refresh(
      LevelId levelId, LevelCompletedData data, Option<AdvancedLevelResult> advancedResult,
      Option<GlobalCurrency> currencyManager
    ) => currentScreen.refresh(levelId, data, advancedResult, currencyManager);
  }
}
