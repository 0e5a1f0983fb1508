using System.Linq;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Unlock {
  /// <summary>Offers a locked item for sale, and the whole game beside it.</summary>
  public abstract class ItemUnlockScreen : Screen, IHasBuyWholeGameButton {
    public UIClickForwarder buyOneItem;
    [SerializeField] UIClickForwarder _buyAllContent;
    [SerializeField] Text itemPrice, allContentPrice;

    public UIClickForwarder buyAllContent => _buyAllContent;

    /// <summary>Whether any way to unlock is offered (buttons are shown as billing, ads and coins allow).</summary>
    public bool hasActiveButtons =>
      GetComponentsInChildren<UIClickForwarder>(true).Any(b => b.gameObject.activeSelf);

    protected override void init() {
      buyOneItem.gameObject.SetActive(false);
    }

    public void setItemPrice(IPrefStoredPurchase purchase) => showPrice(itemPrice, purchase);
    public void setAllContentPrice(IPrefStoredPurchase purchase) => showPrice(allContentPrice, purchase);

    static void showPrice(Text text, IPrefStoredPurchase purchase) =>
      purchase.details.subscribe(opt => text.text = opt.fold("", sku => sku.price));
  }

  /// <summary>An unlock screen that also offers a rewarded ad.</summary>
  public abstract class ItemUnlockScreenWithAds : ItemUnlockScreen {
    public UIClickForwarder watchAd;
    readonly Subject<Unit> _watchedIncentivized = new Subject<Unit>();
    LORVARELAds ads;
    bool rewarded;

    /// <summary>The rewarded ad was watched to its end. The ad is offered only where this is heard, as nothing else rewards it.</summary>
    public IObservable<Unit> watchedIncentivized { get {
      rewarded = true;
      showWatchAd();
      return _watchedIncentivized;
    } }

    protected override void init() {
      base.init();
      watchAd.gameObject.SetActive(false);
    }

    void showWatchAd() => watchAd.gameObject.SetActive(rewarded && ads != null && ads.incentivizedAdAvailable.value);

    public void init(LORVARELAds ads) {
      this.ads = ads;
      ads.incentivizedAdAvailable.subscribe(_ => showWatchAd());
      watchAd.onClick.subscribe(_ => {
        foreach (var watched in ads.showIncentivized())
          watched.onComplete(completed => { if (completed) _watchedIncentivized.push(F.unit); });
      });
    }
  }

  public interface IHasBuyWholeGameButton {
    UIClickForwarder buyAllContent { get; }
  }

  /// <summary>A screen where coins buy something, so the coin balance shows.</summary>
  public interface IHasBuyWithCoinsButton { }
}
