/*
 * Runs a coin-priced surprise-box popup: setup shows the configured box price, hides the popup and
 * wires the close and buy buttons. showAnimated flies the box in from a given transform and
 * reveals the delayed controls once it lands. hideAnimated shrinks the popup away, resets it and
 * pushes a Back event. The buy button asks GlobalCurrency to check and buy, then pushes either
 * BuyBox or NotEnoughCoins on the screen's event stream. Two static helpers open modal dialogs and
 * return a Future that the pressed button completes.
 */
using Assets.Code.Configuration;
using Assets.Code.Currency;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.Dialog;
using UnityEngine;
using DG.Tweening;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Concurrent;

namespace Assets.Code.Screens.Coins
{
    public class BuyBoxScreen : Screen
    {
        public BuySupriseBoxBinding buySupriseBoxBinding;
        /// <summary>
        /// Resting local position of the box, captured in init before any tween runs, so every show
        /// lands back on the same spot.
        /// </summary>
        Vector3 stopAnimationPosition;

        /// <summary>
        /// True only from the end of the show tween until the popup is hidden again.
        /// </summary>
        public bool isActive { get { return buySupriseBoxBinding.delayStuff.activeSelf; } }

        public UIClickForwarder buyBoxButton { get { return buySupriseBoxBinding.buyBoxButton; } }

        GlobalCurrency globalCurrency;
        public void init(GlobalCurrency currencyManager, DialogFactory dialogFactory)
        {
            this.globalCurrency = currencyManager;

            buyBoxButton.onClick.subscribe((_) =>
            {
                // The result alone picks the event pushed, so listeners get exactly one of the two
                // outcomes per click.
                if (globalCurrency.canAndBuyBox())
                {
                    eventStream.push(new ScreenEventButton(ScreenEventButton.ButtonType.BuyBox));
                }
                else
                {
                    eventStream.push(new ScreenEventButton(ScreenEventButton.ButtonType.NotEnoughCoins));
                }

            });
        }

        protected override void init()
        {
            base.init();
            // The price text is set once here, so later config changes do not reach the label.
            var lotteryBoxPrice = gameConfig.mapVal(cfg => cfg as FKRsGameConfig).coinCurrencySettings.lotteryBoxPrice;
            buySupriseBoxBinding.boxPriceText.text = lotteryBoxPrice.ToString();

            buySupriseBoxBinding.gameObject.SetActive(false);
            buySupriseBoxBinding.delayStuff.SetActive(false);

            // Must be read while the box is still at rest; reading it mid-tween would store a
            // shifted target.
            stopAnimationPosition = buySupriseBoxBinding.boxGameObject.transform.localPosition;

            buySupriseBoxBinding.closeButton.onClick.subscribe((_) =>
            {
                hideAnimated();
            });
        }

        public void showAnimated(Transform startAnimationPositionParam)
        {
            buySupriseBoxBinding.gameObject.SetActive(true);
            buySupriseBoxBinding.delayStuff.gameObject.SetActive(false);

            // Reset position and scale first so an interrupted earlier show cannot change where
            // the new tween ends.
            buySupriseBoxBinding.boxGameObject.transform.localPosition = stopAnimationPosition;
            buySupriseBoxBinding.boxGameObject.transform.localScale = Vector3.one;

            // From() swaps the ends: the box starts at the given transform's local position and
            // moves to stopAnimationPosition over one second, while scale grows from 0.11 to 1.
            buySupriseBoxBinding.boxGameObject.transform.DOLocalMove(startAnimationPositionParam.localPosition, 1f).From();
            buySupriseBoxBinding.boxGameObject.transform.DOScale(Vector3.one * 0.11f, 1f).From().OnComplete(() =>
            {
                buySupriseBoxBinding.delayStuff.gameObject.SetActive(true);
            });
        }

        public void hideAnimated()
        {
            var duration = 0.25f;
            // The whole popup root shrinks, not just the box; its scale is set back to one after
            // deactivation so the next show appears at full size.
            buySupriseBoxBinding.transform.DOScale(Vector3.zero, duration).OnComplete(() =>
            {
                buySupriseBoxBinding.gameObject.SetActive(false);
                buySupriseBoxBinding.delayStuff.gameObject.SetActive(false);
                buySupriseBoxBinding.transform.localScale = Vector3.one;

                // Back is pushed only after the shrink finishes, so it arrives once the popup is
                // already inactive.
                eventStream.push(new ScreenEventButton(ScreenEventButton.ButtonType.Back));
            });
        }

        /// <summary>
        /// Yes completes the future with true and No with false; callers read the answer from the
        /// returned future.
        /// </summary>
        public static Future<bool> notEnoughCoinsDialog(DialogFactory dialogFactory)
        {
            Promise<bool> promise;
            var future = Future<bool>.async(out promise);
            ModalDialog.ButtonData accept = new ModalDialog.ButtonData(
                new ModalDialog.ButtonCommonData("Yes", ModalDialog.ButtonColor.GREEN),
                new ModalDialog.BA_Code(() => { promise.complete(true); })
            );
            ModalDialog.ButtonData reject = new ModalDialog.ButtonData(
                new ModalDialog.ButtonCommonData("No", ModalDialog.ButtonColor.ORANGE),
                new ModalDialog.BA_Code(() => { promise.complete(false); })
            );
            var buttonPair = new These<ModalDialog.ButtonData, ModalDialog.ButtonData>(accept, reject);
            ModalDialog.run("Not enough coins.\nDo you want to buy more?", buttonPair, dialogFactory.pool);
            return future;
        }



        public static Future<bool> notEnoughCoinsInfo(DialogFactory dialogFactory)
        {
            Promise<bool> promise;
            var future = Future<bool>.async(out promise);
            ModalDialog.ButtonData accept = new ModalDialog.ButtonData(
                new ModalDialog.ButtonCommonData("Close", ModalDialog.ButtonColor.GREEN),
                new ModalDialog.BA_Code(() => { promise.complete(true); })
            );
            // Single-button variant: F.thiz builds a pair holding only Close, which completes the
            // future with true.
            var buttonPair = F.thiz<ModalDialog.ButtonData, ModalDialog.ButtonData>(accept);
            ModalDialog.run("Not enough coins.", buttonPair, dialogFactory.pool);
            return future;
        }
    }
}
