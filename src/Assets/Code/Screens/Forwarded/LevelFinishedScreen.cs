/*
 * Runs the level-finished screen. On refresh it resets its state and starts counters that tick the
 * shown time and score up to their targets. On a won level in an FKRs game it also picks a prize,
 * either a random locked car or a coin amount. Update advances every counter in numbers each frame
 * and, once none remain on a won level, pops the winnings box and opens it 1.5 seconds later.
 * Opening yields the car or counts coins up, optionally offers an ad to double them, then counts
 * them down into the currency manager before outro shows the buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Configuration;
using Assets.Code.Models;
using Assets.Code.Screens.Events;
using Assets.Code.Sounds;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using JetBrains.Annotations;
using Assets.Code.Currency;
using Assets.Code.Screens.Coins;
using Assets.Code.Utils;
using Assets.Vendor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.Interfaces;
using data.types;
using DG.Tweening;
using TypeSafe;
using UnityEngine;
using UnityEngine.UI;
using Hash = com.beltelor.LORVARELLib.Data.Hash;

namespace Assets.Code.Screens.Forwarded {
  public class LevelFinishedScreen : LevelFinishedScreenBase, IMB_Update {

    /// <summary>
    /// Car side of the prize Either, holding the skin the box unlocks.
    /// </summary>
    public struct CarWinnings {
      public readonly CarsSkinModel car;
      public CarWinnings(CarsSkinModel car) { this.car = car; }
    }

    public struct CurrencyWinnings {
      public readonly int amount;
      public CurrencyWinnings(int amount) { this.amount = amount; }
    }

#pragma warning disable 649

    [SerializeField] private UIClickForwarder box;

    [SerializeField] private Text timeText;
    [SerializeField] private Text coinsText;
    [SerializeField] private DOTweenAnimation[] stars;
    [SerializeField] private WinningsBox winningsBox;
    [SerializeField] private ParticleSystem[] starsParticles;
    [SerializeField] private Text[] textsToModify;
    [SerializeField] private Image winImage, loseImage;
    [SerializeField] private UIEventsHack buttonDisable;

    [SerializeField] GameObject coinPrefab;

#pragma warning restore 649
    /// <summary>
    /// Displayed counter values; init subscribes each one to its Text, and TimerData instances step
    /// them.
    /// </summary>
    readonly RxRef<int> timeCurrent = new RxRef<int>(0);
    readonly RxRef<int> scoreCurrent = new RxRef<int>(0);
    readonly RxRef<int> currencyCurrent = new RxRef<int>(0);

    readonly System.Random random = new System.Random();

    /// <summary>
    /// Running counters; Update removes each one whose update returns true, and the box waits until
    /// this list is empty.
    /// </summary>
    List<TimerData> numbers;

    /// <summary>
    /// Moves an RxRef&lt;int&gt; one unit at a time toward target, spreading the steps over about
    /// timerDuration seconds.
    /// </summary>
    class TimerData {
      readonly int target;
      readonly float rate;
      readonly RxRef<int> currentValue;

      public event Action ping;
      public event Action done;

      float delta;

      public TimerData(RxRef<int> currentValue, int target, float timerDuration = 2f) {
        this.currentValue = currentValue;
        this.target = target;
        delta = 0;
        // rate is seconds per step, e.g. 0 to 40 over 2 seconds gives 0.05 s. When the value
        // already equals target, the float division yields infinity, and update finishes on its
        // first call because the equality check comes first.
        rate = timerDuration / Mathf.Abs(currentValue.value - target);
      }

      /// <summary>
      /// done fires on the call after the last step, not the call that reaches target. Leftover
      /// time carries over: with rate 0.05 and a 0.12 s frame, two steps run and 0.02 s remains.
      /// </summary>
      public bool update() {
        if (currentValue.value == target) {
          done?.Invoke();
          return true;
        }

        delta += Time.deltaTime;
        while (delta > rate && currentValue.value != target) {
          // ping fires once per step before the value moves, which lets startTransfer add one coin
          // to the total for every coin counted down.
          ping?.Invoke();
          currentValue.value += 1 * Math.Sign(target - currentValue.value);
          delta -= rate;
        }
        return false;
      }
    }

    /// <summary>
    /// Built on the first transfer, then reused on later refreshes.
    /// </summary>
    Coins.CoinTransferAnimation coinTransferAnimation;

    /// <summary>
    /// Coin prize amount, doubled after a successful ad.
    /// </summary>
    int currencyTarget;

    Option<GlobalCurrency> currencyManager;

    Either<CarWinnings, CurrencyWinnings> winnings;

    /// <summary>
    /// Stage flags, reset on each won refresh, so every stage runs once per showing.
    /// </summary>
    bool levelWon,
        boxShown,
        doubleUp,
        boxOpened,
        outroStarted,
        transfer;

    /// <summary>
    /// Car-button click subscription from the last refresh. It is dropped before a new one is made,
    /// so repeated refreshes don't stack unlock handlers.
    /// </summary>
    [CanBeNull] ISubscription lastsub;

    protected override void init() {
      numbers = new List<TimerData>();
      // Restart and restart2 both push the same Restart event.
      restart.onClick.join(restart2.onClick).subscribe(_ => {
        eventStream.push(new ScreenEventButton(ScreenEventButton.ButtonType.Restart));
      });
      next.onClick.subscribe(_ => {
        eventStream.push(new ScreenEventButton(ScreenEventButton.ButtonType.NextLevel));
      });
      home.onClick.join(home2.onClick).subscribe(_ => {
        eventStream.push(new ScreenEventButton(ScreenEventButton.ButtonType.CarSelect));
      });
      textOutlines(world);
      pictureOutline(world);

      timeCurrent.subscribe(v => timeText.text = $"{v}s");
      scoreCurrent.subscribe(v => coinsText.text = v.ToString());

      box.onClick.subscribe(_ => openBox());
      currencyCurrent.subscribe(v => winningsBox.coinAmountText.text = v.ToString());

      // The button hides itself first. If no ad is shown, coins transfer at once, and a failed ad
      // transfers them after 0.5 s. A successful ad plays the double-up animation, counts coins up
      // to the doubled target, then reverses the animation and transfers.
      winningsBox.doubleCoins.onClick.subscribe(unit => {
        winningsBox.doubleCoins.gameObject.SetActive(false);
        showIncentivizedAd().onComplete(result => {
          if (result.isSome) {
            result.get.onComplete(success => {
              if (success) {
                doubleUp = true;
                winningsBox.doubleUpAnimation.gameObject.SetActive(true);
                winningsBox.doubleUpAnimation.DORestart();
                ASync.WithDelay(winningsBox.doubleUpAnimation.duration, () => {
                  // E.g. a prize of 30 becomes 60, and the new counter runs from 30 to 60.
                  currencyTarget *= 2;
                  var d = new TimerData(currencyCurrent, currencyTarget);
                  d.done += () => {
                    doubleUp = false;
                    winningsBox.doubleUpAnimation.DOPlayBackwards();
                    ASync.WithDelay(winningsBox.doubleUpAnimation.duration, startTransfer);
                  };
                  numbers.Add(d);
                });
              }
              else {
                ASync.WithDelay(0.5f, startTransfer);
              }
            });
          }
          else {
            startTransfer();
          }
        });
      });
      // Clicking the opened coins skips the doubling offer and transfers at once, but only while
      // no counter runs and no doubling is in progress.
      winningsBox.boxOpenCoins.gameObject.uiClick().subscribe((un, sub) => {
        if (numbers.Count > 0 || doubleUp) return;
        winningsBox.doubleCoins.gameObject.SetActive(false);
        startTransfer();
      });
    }

    void startTransfer() {
      // transfer is a one-shot permission set after the coin count-up. Clearing it here lets the
      // click, the delayed call and the ad callback start only one transfer.
      if (!transfer) return;
      transfer = false;

      // Counts the displayed coins down to 0, adding one to each manager's total per step;
      // reaching 0 runs outro.
      var d = new TimerData(currencyCurrent, 0);
      foreach (var manager in currencyManager) {
        if (coinTransferAnimation == null) coinTransferAnimation = new Coins.CoinTransferAnimation(transform, coinPrefab, manager.icon);
        d.ping += () => manager.totalCurrency.value += 1;
      }
      d.done += outro;
      numbers.Add(d);
      // The animation spawns 15 coins whatever the amount.
      coinTransferAnimation.spawnNewCoins(15);
    }

    void setParticleSystemsActive(bool value) {
      winningsBox.openingFlash.gameObject.SetActive(value);
      winningsBox.openingFlashBang.gameObject.SetActive(value);
      if (value) {
        winningsBox.openingFlash.Play();
        winningsBox.openingFlashBang.Play();
      }
      else {
        winningsBox.openingFlash.Stop();
        winningsBox.openingFlashBang.Stop();
      }
    }

    void openBox() {
      // Guards against both the delayed call from Update and a click on the box. The flash starts
      // at once, and the contents appear 0.25 s later.
      if (boxOpened) return;
      boxOpened = true;
      setParticleSystemsActive(true);
      ASync.WithDelay(0.25f, () => {
        winningsBox.boxClosed.gameObject.SetActive(false);
        winningsBox.glitter.gameObject.SetActive(true);
        winningsBox.glitter.Play();
        winnings.voidFold(
            car => {
              winningsBox.carButton.gameObject.SetActive(true);
              // A car prize unlocks itself 1.5 s after it appears unless the player clicks the car
              // button first; both paths call outro, which outroStarted runs once.
              ASync.WithDelay(1.5f, () => {
                car.car.unlockPermanently();
                outro();
              });
            },
            currency => {
              winningsBox.boxOpenCoins.gameObject.SetActive(true);
              foreach (var manager in currencyManager) {
                manager.gameObject.SetActive(true);
              }
              currencyTarget = currency.amount;

              var d = new TimerData(currencyCurrent, currencyTarget);
              d.done += () => {
                System.Action allowTransfer = () => transfer = true;
                // With an incentive available, doubling is offered and transfer is allowed only
                // after the offer animation. Otherwise transfer is allowed at once and starts
                // itself 2 seconds later.
                if (availableIncentive.value) {
                  winningsBox.doubleCoins.gameObject.SetActive(true);
                  winningsBox.doubleAdAnimation.DORestart();
                  ASync.WithDelay(winningsBox.doubleAdAnimation.duration, allowTransfer);
                }
                else {
                  allowTransfer();
                  ASync.WithDelay(2, startTransfer);
                }
              };
              numbers.Add(d);
            }
        );
      });
    }

    void outro() {
      // Reverses the box pop, then after its duration hides every box part and effect and shows
      // the buttons.
      if (outroStarted) return;
      outroStarted = true;
      winningsBox.boxPopAnimation.DOPlayBackwards();
      ASync.WithDelay(winningsBox.boxPopAnimation.duration, () => {
        winningsBox.doubleUpAnimation.gameObject.SetActive(false);
        winningsBox.gameObject.SetActive(false);
        winningsBox.carButton.gameObject.SetActive(false);
        buttonDisable.gameObject.SetActive(false);
        setParticleSystemsActive(false);
        winningsBox.glitter.gameObject.SetActive(false);
        winningsBox.glitter.Stop();

        foreach (var manager in currencyManager) {
          manager.gameObject.SetActive(false);
        }

        showButtons();
      });
    }

    public Either<CarWinnings, CurrencyWinnings> getRandomWinnings(uint finishedTimes, float distance, LevelFinishRewards rewards,
        List<CarsSkinModel> eligibleCars) {
      // A car is chosen only when a locked car exists and either finishedTimes is listed in
      // guaranteedCarWinningAfter or a random draw falls within baseCarWinningChance; the car is
      // then picked uniformly.
      if (eligibleCars.Count > 0 && (rewards.guaranteedCarWinningAfter.Contains(finishedTimes) ||
                                     random.NextDouble() <= rewards.baseCarWinningChance)) {
        return new Either<CarWinnings, CurrencyWinnings>(new CarWinnings(eligibleCars[random.Next(0, eligibleCars.Count)]));
      }
      // Coins = floor(distance × coinsPerUnit × (1 + random in randomBar)); e.g. distance 100,
      // coinsPerUnit 0.5 and a draw of 0.2 give 60.
      return new Either<CarWinnings, CurrencyWinnings>(
          new CurrencyWinnings(Mathf.FloorToInt(distance * rewards.coinsPerUnit *
                                                (1 + random.nextFloat(rewards.randomBar.from, rewards.randomBar.to)))));
    }

    private void hideAll() {
      buttonDisable.gameObject.SetActive(false);
      winningsBox.boxClosed.gameObject.SetActive(false);
      winningsBox.boxOpenCoins.gameObject.SetActive(false);
      winningsBox.gameObject.SetActive(false);
      winningsBox.doubleCoins.gameObject.SetActive(false);
    }

    public override void refresh(
        LevelId levelId, LevelCompletedData data, Option<AdvancedLevelResult> advancedResult, Option<GlobalCurrency> currencyManager
    ) {
      // Clears what a previous showing left, including running counters, before the base refresh.
      hideAll();
      numbers.Clear();
      base.refresh(levelId, data, advancedResult, currencyManager);

      // Only FKRs prepares a prize for a win; elsewhere a win ends as a loss does, without the box.
      levelWon = data.won && gameConfig is FKRsGameConfig;
      if (levelWon && gameConfig is FKRsGameConfig) {
        var config = ((FKRsGameConfig) gameConfig).levelFinishSettings;
        // Only locked skins are eligible, so a prize car is never one already owned.
        var eligibleCars = world.carsSkinModels.Where((c) => !c.isUnlocked.value).ToList();
        winnings = getRandomWinnings(data.finishedTimes.value, data.distance, config, eligibleCars);
        winnings.voidFold(
            car => {
              winningsBox.carButton.setModel(car.car);
              // Enlarges the car model shown inside the box.
              winningsBox.carButton.transform.localScale = Vector3.one * 1.9f;
              lastsub?.unsubscribe();
              lastsub = winningsBox.carButton.gameObject.uiClick().subscribe((unit, sub) => {
                car.car.unlockPermanently();
                sub.unsubscribe();
                outro();
              });
            },
            currency => {
              currencyTarget = currency.amount;
            }
        );
        this.currencyManager = currencyManager;

        buttonDisable.gameObject.SetActive(true);
        winningsBox.boxClosed.gameObject.SetActive(true);
        winningsBox.boxOpenCoins.gameObject.SetActive(false);
        winningsBox.gameObject.SetActive(false);
        // Resets the stage flags so this showing's prize runs from the start.
        doubleUp = boxOpened = boxShown = outroStarted = transfer = false;
      }

      timeCurrent.value = scoreCurrent.value = 0;
      // Both counters start from 0. Time counts to the whole seconds, and score to coins × 5 + 20,
      // e.g. 8 coins gives 60.
      numbers.Add(new TimerData(timeCurrent, Mathf.FloorToInt(data.time)));
      numbers.Add(new TimerData(scoreCurrent, data.coins * 5 + 20));

      if (!levelWon) {
        // On a loss (or a win without a prize) levelWon stays false, so Update never shows the box.
        animationsDone();
      }
      else {
        // A win shows an interstitial; the prize box waits in Update until the counters end.
        showInterstitialAd();
      }
    }

    public void Update() {
      // The spinner turns 15 degrees per second while the box is open.
      if (boxOpened) {
        winningsBox.spinner.transform.Rotate(new Vector3(0, 0, 1), Time.deltaTime * 15f);
      }
      // Removing inside RemoveAll is what ends each counter once its update returns true.
      if (numbers.nonEmpty()) numbers.RemoveAll(time => time.update());
      // In the editor, outlines and styles are reapplied every frame, so style edits show without
      // restarting.
      if (Application.isEditor) workInProgress(world);
      // The box appears only on a win with a prize, and only after every counter has finished.
      if (!levelWon || numbers.Count != 0) return;

      // boxShown keeps the pop and the delayed open to once per showing.
      if (boxShown) return;
      winningsBox.gameObject.SetActive(true);
      winningsBox.boxPopAnimation.DORestart(false);
      boxShown = true;

      ASync.WithDelay(1.5f, openBox);
    }

    private void workInProgress(WorldModel world) {
      textOutlines(world);
      pictureOutline(world);
    }

    /// <summary>
    /// Gives the win and lose images the same thick outline and applies the top style from the
    /// world bindings.
    /// </summary>
    private void pictureOutline(WorldModel world) {
      var outlineOne = winImage.gameObject.EnsureComponent<SuperOutline>();
      outlineOne.effectDistance = Vector2.one * 7;
      outlineOne.count = 15;
      outlineOne.useGraphicAlpha = false;
      world.binding.levelFinishTopStyle.applyStyle(winImage);

      var outlineTwo = loseImage.gameObject.EnsureComponent<SuperOutline>();
      outlineTwo.effectDistance = Vector2.one * 7;
      outlineTwo.count = 15;
      outlineTwo.useGraphicAlpha = false;
      world.binding.levelFinishTopStyle.applyStyle(loseImage);
    }

    private void textOutlines(WorldModel world) {
      // EnsureComponent reuses an existing outline, so repeated calls from Update don't add more.
      var outlines = textsToModify.map(t => t.gameObject.EnsureComponent<SuperOutline>());
      foreach (var outline in outlines) {
        outline.effectDistance = Vector2.one * 7;
        outline.count = 15;
        outline.useGraphicAlpha = false;
      }
      foreach (var text in textsToModify) {
        world.binding.levelFinishMiddleStyle.applyStyle(text);
      }
    }
    /// <summary>
    /// Replays the star tweens and particles each time the screen is enabled.
    /// </summary>
    protected override void OnEnable() {
      base.OnEnable();
      foreach (var doTweenAnimation in stars) {
        doTweenAnimation.DORestart();
      }
      foreach (var particleSystem in starsParticles) {
        particleSystem.Play(true);
      }
    }
  }
}
