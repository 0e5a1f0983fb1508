/*
 * Runs a box lottery. Awake clones one box per target and wires the click handlers. play draws up
 * to one locked car per box from the selected world. The first box the player taps unlocks its car
 * for free and starts a wave that opens each remaining box 1.5 seconds apart. Cars shown in the
 * other boxes can then be bought with coins. Once no box is closed, the Great button appears;
 * pressing it plays the box tweens backwards and then pushes a DoubleBack event. The opened flag
 * is shared by the click handlers and the delayed callbacks, and play resets it for each round.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Configuration;
using Assets.Code.Currency;
using Assets.Code.Init;
using Assets.Code.Models;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Forwarded;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Reactive;
using DG.Tweening;
using UnityEngine;

namespace Assets.Code.Screens.Lottery {
    public class LotteryScreen : Screen, IMB_Update, IMB_Awake {

        public LotteryBoxBinding prefab;
        public Transform[] targets;
        public com.beltelor.LORVARELLib.Components.UIClickForwarder greatButton;

        /// <summary>
        /// Box i shows the car at index i of randomCars, so the two lists share indices.
        /// </summary>
        private readonly List<LotteryBoxBinding> boxes = new List<LotteryBoxBinding>();
        private GlobalCurrency currencyManager;

        private readonly List<CarsSkinModel> randomCars = new List<CarsSkinModel>();

        /// <summary>
        /// Set once the first box of the round is tapped. Delayed reveals and the wave stop when it
        /// is false.
        /// </summary>
        private bool opened;
        private bool greatPressed;
        
        public bool boxesOpened { get { return opened; } }

        public void init(GlobalCurrency currencyManager) {
            this.currencyManager = currencyManager;
        }

        public void Update() {
            // Each shine turns 15 degrees per second.
            foreach (var b in boxes) {
                b.spinningShine.Rotate(new Vector3(0, 0, 1) , Time.deltaTime * 15);
            }
        }

        public void play() {
            opened = false;
            greatPressed = false;
            greatButton.gameObject.SetActive(opened);
            // With no world selected, the flags are reset but the boxes keep their previous state.
            if (selectedWorld == null) return;

            var nonUnlockedCars = selectedWorld.value.carsSkinModels.Where(car => !car.isUnlocked.value).ToList();
            
            randomCars.Clear();

            // For example, 2 locked cars and 4 boxes give count 2, so boxes 2 and 3 are hidden.
            var count = System.Math.Min(nonUnlockedCars.Count, boxes.Count);
            for (var i = 0; i < count; ++i) {
                // Each drawn car is removed from the pool, so no car appears in two boxes.
                var randomCarSkinModel = nonUnlockedCars[Random.Range(0, nonUnlockedCars.Count)];
                randomCars.Add(randomCarSkinModel);
                nonUnlockedCars.Remove(randomCarSkinModel);
            }

            for (var i = 0; i < count; ++i) {
                prepareBox(boxes[i]);
            }
            
            // A box without a car counts as opened, so the wave skips it and "Great" comes.
            for (var i = count; i < boxes.Count; ++i) {
                boxes[i].opened = true;
                boxes[i].gameObject.SetActive(false);
            }
        }

        private void prepareBox(LotteryBoxBinding lotteryBoxBinding) {
            lotteryBoxBinding.opened = false;
            lotteryBoxBinding.gameObject.SetActive(true);
            lotteryBoxBinding.openingFlash.gameObject.SetActive(false);
            lotteryBoxBinding.openingFlashBang.gameObject.SetActive(false);
            lotteryBoxBinding.carButton.gameObject.SetActive(false);                       
            lotteryBoxBinding.box.SetActive(true);
            lotteryBoxBinding.glitter.Play();
            
            lotteryBoxBinding.boxDoTween.gameObject.transform.localScale = Vector3.one;
            lotteryBoxBinding.boxDoTween.CreateTween();
            lotteryBoxBinding.boxDoTween.DORestart();

            // The random delay of 0.25 to 2 seconds makes each box start shaking at its own time.
            ASync.WithDelay(Random.Range(0.25f, 2f), () => {
                lotteryBoxBinding.boxShake.CreateTween();
                lotteryBoxBinding.boxShake.DORestart();
            });
        }

        private void openBox(LotteryBoxBinding lotteryBoxBinding, CarsSkinModel carToShow, bool fireworks) {
            lotteryBoxBinding.opened = true;
            if (fireworks) {
                lotteryBoxBinding.openingFlashBang.gameObject.SetActive(true);
                lotteryBoxBinding.openingFlashBang.Play();
            }
            lotteryBoxBinding.openingFlash.gameObject.SetActive(true);
            lotteryBoxBinding.openingFlash.Play();
            ASync.WithDelay(0.25f, () => {
                // Skips the reveal when play has reset the round within these 0.25 seconds.
                if (!opened) return;
                lotteryBoxBinding.box.SetActive(false);
                lotteryBoxBinding.carButton.setModel(carToShow, gameConfig.mapVal(baseCfg => (FKRsGameConfig) baseCfg));
                lotteryBoxBinding.carButton.gameObject.SetActive(true);
            });
        }

        private void openInWave() {
            if (!opened) return;
            // Boxes open in list order, one per 1.5 second step, until none is left closed; then
            // Great pops in by scaling up from zero.
            var closedBox = boxes.FirstOrDefault(box => !box.opened);
            if (closedBox != null) {
                openBox(closedBox, randomCars[boxes.IndexOf(closedBox)], false);
                ASync.WithDelay(1.5f, openInWave);
            }
            else {
                greatButton.gameObject.SetActive(opened);
                greatButton.transform.localScale = Vector3.one;
                greatButton.transform.DOScale(Vector3.zero, 0.25f).From();
            }
        }

        public void Awake() {
            for (var i = 0; i < targets.Length; ++i) {
                boxes.Add(prefab.clone(null, null, targets[i]));
                var lotteryBoxBinding = boxes[i];
                // A per-iteration copy of i, so each closure keeps its own box index.
                var carToUnlock = i;

                lotteryBoxBinding.gameObject.uiClick().subscribe(_ => {
                    if (lotteryBoxBinding.opened) return;
                    // The first tap unlocks that car for free, shows the currency display and
                    // plays fireworks. Taps made during the wave only reveal the box.
                    if (!opened) {
                        randomCars[carToUnlock].unlockPermanently();
                        currencyManager.gameObject.SetActive(true);
                        openBox(lotteryBoxBinding, randomCars[carToUnlock], true);
                        opened = true;
                        ASync.WithDelay(1.5f, openInWave);
                    }
                    else {
                        openBox(lotteryBoxBinding, randomCars[carToUnlock], false);
                    }
                });

                lotteryBoxBinding.carButton.gameObject.uiClick().subscribe(_ => {
                    //do not allow clicking the button if the car has been unlocked already                    
                    if (randomCars[carToUnlock].isUnlocked.value) return;
                    
                    var price = gameConfig.mapVal(baseCfg => (FKRsGameConfig) baseCfg).coinCurrencySettings.lotteryAdditionalCarPrice;
                    
                    if (currencyManager.totalCurrency.value >= price) {
                        lotteryBoxBinding.openingFlashBang.gameObject.SetActive(true);
                        lotteryBoxBinding.openingFlashBang.Play();
                        currencyManager.totalCurrency.value -= price;
                        randomCars[carToUnlock].unlockPermanently();
                    }
                    else {
                        eventStream.push(new ScreenEventButton(ScreenEventButton.ButtonType.NotEnoughCoins));
                    }
                });
            }

            greatButton.onClick.subscribe(_ => {
                // Guards against a second press while the shrink tween runs.
                if (greatPressed) return;
                greatPressed = true;
                const float duration = 0.25f;
                
                greatButton.transform.DOScale(Vector3.zero, duration).OnComplete(() => {
                    greatButton.gameObject.SetActive(false);
                    greatButton.transform.localScale = Vector3.one;
                    var delay = 1f;
                    // The wait becomes the duration of the last box's tween, or stays at 1 second
                    // if there are no boxes.
                    foreach (var box in boxes) {
                        box.boxDoTween.DOPlayBackwards();
                        delay = box.boxDoTween.duration;
                    }
                    ASync.WithDelay(delay, () => eventStream.push(new ScreenEventButton(ScreenEventButton.ButtonType.DoubleBack)));
                });
            });
        }
    }
}
