using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.Screens {
  /// <summary>The Pony edition's customise screen (its items come with the Pony edition).</summary>
  public class PonyCustomizeScreen : Screen {
    public UIClickForwarder play, buyAll;

    readonly Subject<Unit> _onLockedItemClick = new Subject<Unit>();
    public IObservable<Unit> onLockedItemClick => _onLockedItemClick;

    public void init(IRxVal<bool> unlockedAll, Future<LORVARELAds> ads, ITLPIAB iab) {
      unlockedAll.subscribe(all => buyAll.gameObject.SetActive(!all));
    }
  }
}
