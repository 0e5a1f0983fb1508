/*
 * Base for the end-of-level screen. refresh shows the won or lost panel and hides every navigation
 * button. Subclasses call animationsDone when their own animations end; it requests an
 * interstitial and then brings the buttons back with chained scale tweens. Ad requests leave
 * through observables that the owner subscribes to.
 */
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using Assets.Code.Currency;
using Assets.Code.Models;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Reactive;
using DG.Tweening;
using UnityEngine;
using com.beltelor.LORVARELLib.Components;

namespace Assets.Code.Screens.Forwarded {
    public abstract class LevelFinishedScreenBase : ForwardedScreen {
        [SerializeField] protected UIClickForwarder restart, restart2, next, home, home2;
        [SerializeField] protected SinusoidScale playButtonSinScale, restart2ButtonSinScale;
        [SerializeField] private GameObject wonGO, lostGO;

        protected Subject<Unit> _showInterstitial = new Subject<Unit>();
        public IObservable<Unit> showInterstitial { get { return _showInterstitial; } }

        /// <summary>
        /// Each push carries a promise that the subscriber must complete. showIncentivizedAd
        /// returns the future that the same promise resolves.
        /// </summary>
        protected Subject<Promise<Option<Future<bool>>>> _showIncentivized =
            new Subject<Promise<Option<Future<bool>>>>();
        public IObservable<Promise<Option<Future<bool>>>> showIncentivized { get { return _showIncentivized; } }

        public RxRef<bool> availableIncentive = new RxRef<bool>(false);

        public virtual void refresh(LevelId levelId, LevelCompletedData data, Option<AdvancedLevelResult> advancedResult, Option<GlobalCurrency> currencyManager) {
            wonGO.SetActive(data.won);
            lostGO.SetActive(!data.won);
            // The buttons stay hidden until animationsDone calls showButtons.
            setButtonsActive(false);
        }

        protected void animationsDone() {
            showInterstitialAd();
            showButtons();
        }

        protected void showInterstitialAd() { _showInterstitial.push(F.unit); }

        protected void showButtons() {
            // Unity's overloaded equality makes a destroyed component equal null, so a late call
            // after the screen is gone does nothing.
            if (this.Equals(null))
                return;
            setButtonsActive(true);
        }

        protected Future<Option<Future<bool>>> showIncentivizedAd() {
            return Future.a<Option<Future<bool>>>(
                p => _showIncentivized.push(p)
            );
        }

        private void setButtonsActive(bool active)
        {
            home.gameObject.SetActive(active);
            home2.gameObject.SetActive(active);
            restart.gameObject.SetActive(active);
            restart2.gameObject.SetActive(active);
            next.gameObject.SetActive(active);
            // The pulse scripts are off in both cases. They are turned back on only when the last
            // tween of their chain completes.
            playButtonSinScale.enabled = false;
            restart2ButtonSinScale.enabled = false;

            if (active)
            {
                // Each button starts at zero scale, so the tweens grow it from nothing.
                home.transform.localScale      = Vector3.zero;
                home2.transform.localScale     = Vector3.zero;
                restart.transform.localScale   = Vector3.zero;
                restart2.transform.localScale  = Vector3.zero;
                next.transform.localScale      = Vector3.zero;

                // The two chains run side by side. This one takes home, restart and next at 0.25s
                // each, so the play pulse starts after 0.75s. The other chain takes home2 and
                // restart2 and finishes after 0.5s.
                home.transform.DOScale(Vector3.one, 0.25f)
                    .OnComplete(() => restart.transform.DOScale(Vector3.one, 0.25f)
                        .OnComplete(() => next.transform.DOScale(Vector3.one, 0.25f)
                            .OnComplete(() => playButtonSinScale.enabled = true).Play()).Play()).Play();

                home2.transform.DOScale(Vector3.one, 0.25f)
                    .OnComplete(() => restart2.transform.DOScale(Vector3.one, 0.25f)
                        .OnComplete(() => restart2ButtonSinScale.enabled = true).Play()).Play();

            }
        }
    }
}
