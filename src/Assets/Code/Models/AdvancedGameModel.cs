/*
 * Keeps a fuel count in player prefs and refills it one unit per fuelWaitSeconds, up to maxFuel,
 * from a coroutine that checks once a second. The fuel and the last-refill time are both stored
 * prefs wrapped as reactive refs. A change subscription restamps the refill clock on one specific
 * full-boundary step. The coroutine advances that clock in whole intervals, so time spent away can
 * credit several units in one pass.
 */
using System;
using Assets.Code.Configuration;
using Assets.Code.GameType;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using System.Collections;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Models {
  public class AdvancedGameModel {
    private const string PREFIX = "advanced|";

    private static readonly WaitForSeconds oneSecond = new WaitForSeconds(1);

    private readonly RxRef<int> _currentFuel;
    public IRxVal<int> currentFuel {
      get => _currentFuel;
    }

    public bool rewardFuelOnWin => false;

    private readonly RxRef<DateTime> lastReFill;
    public readonly int maxFuel;
    public readonly int fuelWaitSeconds;
    public readonly bool freeRefills;
    public readonly DataForGameTypeAdvanced gameData;

    public AdvancedGameModel(AdvancedSettings gameConfig, DataForGameTypeAdvanced gameData) {
      this.gameData = gameData;
      
      maxFuel = gameConfig.maxFuel;
      fuelWaitSeconds = gameConfig.fuelWaitSecons;
      freeRefills = gameConfig.freeRefills;

      _currentFuel = PrefVal.player.integer(PREFIX + "fuel", maxFuel).toRxRef();
      
      // Clamps saved fuel when the configured maxFuel is lower than the stored value.
      if (_currentFuel.value > maxFuel) {
        _currentFuel.value = maxFuel;
      }

      lastReFill = PrefVal.player.dateTime(PREFIX + "lastRefill", new DateTime(2000, 1, 1)).toRxRef();
      ASync.StartCoroutine(tick());
      
      _currentFuel.changes().subscribe(t => {
        // Only a change whose pair is (maxFuel, maxFuel-1) restamps the refill clock to now. Other
        // changes leave the clock alone.
        if (t._1 == maxFuel && t._2 == maxFuel-1) {
          lastReFill.value = DateTime.Now;
        }
      });
    }

    IEnumerator tick() {
      while (true) {
        yield return oneSecond;
        while (_currentFuel.value < maxFuel) {
          // Example: with fuelWaitSeconds 300 and 650 s since lastReFill, left is -350, so the
          // clock moves forward 300 s and one unit is added. Next, 350 s have passed, giving -50
          // and another unit. Then only 50 s remain elapsed, giving 250, so the loop breaks and
          // carries the 50 s forward.
          var leftWaitSeconds = fuelWaitSeconds - Mathf.CeilToInt((float) (DateTime.Now - lastReFill.value).TotalSeconds);
          if (leftWaitSeconds <= 0) {
            lastReFill.value += new TimeSpan(0, 0, fuelWaitSeconds);
            _currentFuel.value++;
          }
          else {
            break;
          }
        }
      }
    }

    public void useFuel() => _currentFuel.value--;

    public void gotFuel() {
      if (_currentFuel.value < maxFuel) { 
        _currentFuel.value++;
      }
    }

    public void fullRefill() => _currentFuel.value = maxFuel;

    /// <summary>
    /// Goes negative once more than fuelWaitSeconds have passed since lastReFill, for example while
    /// fuel stays full and the clock is not advanced.
    /// </summary>
    public TimeSpan timeTillRefill() => new TimeSpan(0, 0, fuelWaitSeconds)-(DateTime.Now-lastReFill.value);
  }
}
