/*
 * Animates a burst of pooled coin objects. Each coin flies out to a point around the parent and
 * then moves to a target transform. When its flight ends, the coin goes back to the pool.
 */
using Assets.Code.Utils;
using DG.Tweening;
using UnityEngine;

namespace Assets.Code.Screens.Coins
{
    public class CoinTransferAnimation
    {

        private GameObjectPool<GameObject> pool;
        private RectTransform target;

        public CoinTransferAnimation(Transform parent, GameObject coinPrefab, RectTransform target)
        {
            this.target = target;
            pool = new GameObjectPool<GameObject>("Coins"
                , createView: () => Object.Instantiate(coinPrefab)
                , activateView: coin => { coin.gameObject.transform.SetParent(parent, false); coin.SetActive(true); }
                , disableView: coin => coin.gameObject.SetActive(false)
                );
        }

        public void spawnNewCoins(int amount)
        {
            // Spawns are spread evenly over one second: with 15 coins, coin i starts after i/15 s,
            // and the last starts at about 0.93 s.
            for (float i = 0; i < amount; i++)
            {
                com.beltelor.LORVARELLib.Concurrent.ASync.WithDelay(i / amount, () =>
                {
                    var newCoin = pool.borrow();
                    // The target's position is read when each coin launches, so a target that
                    // moves afterwards is not followed.
                    var target = this.target.position;
                    float angle = Random.value * 360;
                    float radius = 150 + Random.value * 75;
                    DOTween.Sequence()
                        .Append(newCoin.transform.DOLocalMove(new Vector3(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius), 0.5f))
                        .Append(newCoin.transform.DOMove(target, 1f).SetEase(Ease.InQuad))
                        .OnComplete(() => pool.release(newCoin));
                });

            }

        }
    }
}
