/*
 * Shows the coin purchase dialog, and when coinsAcquired is called, swaps it for a transfer view.
 * That view counts the bought amount down while adding it coin by coin to the global total. Update
 * moves one coin per currencyRate seconds, the reactive currencyCurrent drives the displayed
 * number, and reaching zero shrinks the view and invokes success. The public init must supply the
 * GlobalCurrency before the protected init runs, because the protected init reads its icon.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Currency;
using Assets.Code.Screens.Events;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Reactive;
using DG.Tweening;
using UnityEngine;

namespace Assets.Code.Screens.Coins
{
    public class BuyCoinsScreen : Screen, IMB_Update, IMB_OnEnable
    {
        public BuyCoinsDialogBinding buyCoinsDialog;
        public CoinTransferBinding coinTransferBinding;
        private const float FIXED_TRANSFER_TIME = 2f;

        public bool isActive => buyCoinsDialog.gameObject.activeSelf;
        public List<BuyCoinsButton> buttons => buyCoinsDialog.buyCoinsButtons;

        private CoinTransferAnimation coinTransferAnimation;

        private float currencyRate = 0f;
        private readonly RxRef<uint> currencyCurrent = new RxRef<uint>(0);
        private float currencyDelta = 0f;

        public System.Action failure;
        public System.Action success;
        public Action<uint> coinsAcquired;

        private Assets.Code.Currency.GlobalCurrency globalCurrency;

        private bool transfer = false;

        public void init(Assets.Code.Currency.GlobalCurrency globalCurrency)
        {
            this.globalCurrency = globalCurrency;
        }
        protected override void init()
        {
            base.init();

            coinTransferAnimation = new CoinTransferAnimation(transform, coinTransferBinding.coinPrefab, globalCurrency.icon);
            buyCoinsDialog.gameObject.SetActive(true);

            // Close button
            buyCoinsDialog.closeButton.onClick.subscribe(
                _ => eventStream.push(
                    new ScreenEventButton(ScreenEventButton.ButtonType.Back)
                )
            );

            // Coins acquired action
            coinsAcquired = amount => {
                buyCoinsDialog.gameObject.SetActive(false);
                coinTransferBinding.gameObject.SetActive(true);
                currencyCurrent.value = amount;
                // Spreads the whole transfer over two seconds regardless of size: 100 coins gives
                // 0.02 s per coin.
                currencyRate = FIXED_TRANSFER_TIME / amount;
                // The transfer view scales up from 0.11 over 0.75 s, and coins start moving only
                // once that has finished.
                coinTransferBinding.transform.DOScale(Vector3.one * 0.11f, 0.75f).From().OnComplete(() => {
                    transfer = true;
                    coinTransferAnimation.spawnNewCoins(15);
                });
            };

            // Whenever currency is changed
            currencyCurrent.subscribe(v =>
            {
                coinTransferBinding.amount.text = v.ToString();
                // Zero marks the end of a transfer: the code stops Update's loop, shrinks the
                // view, then reports success and restores full scale for the next purchase.
                if (v == 0)
                {
                    transfer = false;
                    coinTransferBinding.transform.DOScale(Vector3.zero, 0.25f).OnComplete(() =>
                    {
                        success?.Invoke();
                        coinTransferBinding.transform.localScale = Vector3.one;
                    });
                }
            });
        }

        public void Update()
        {
            if (!transfer) return;
            if (currencyCurrent.value == 0) return;

            coinTransferBinding.spinningShine.Rotate(0, 0, 1);

            currencyDelta += Time.deltaTime;
            // Leftover time carries between frames. With a 0.02 s rate and a 0.05 s frame, two
            // coins move and 0.01 s is kept. The zero check stops the loop as soon as the amount
            // is drained.
            while (currencyDelta > currencyRate && currencyCurrent.value != 0)
            {
                globalCurrency.totalCurrency.value += 1;
                currencyCurrent.value -= 1;
                currencyDelta -= currencyRate;
            }
        }

        public void OnEnable()
        {
            buyCoinsDialog.gameObject.SetActive(true);
            coinTransferBinding.gameObject.SetActive(false);
        }
    }
}
