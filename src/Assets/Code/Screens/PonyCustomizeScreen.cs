using System.Collections.Generic;
using System.Linq;
using Assets.Code.Pony;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using Spine.Unity;
using UnityEngine;

namespace Assets.Code.Screens {
  /// <summary>
  /// The Pony edition's customise screen: the chosen tab's items (eyes, hair, ...) in the chosen
  /// colour. A click wears or takes off an item; the skin is saved and shown on the pony. A locked
  /// item comes with a rewarded ad (GET_FREE, when one can be shown) or with the full game.
  /// </summary>
  public class PonyCustomizeScreen : Screen {
    [System.Serializable]
    public class Item {
      public string name, atlasRegion;
      public float iconScale = 1;
      public PonyItemButton.LockType lockType;
    }

    [System.Serializable]
    public class ItemTab {
      public PonyTabButton button;
      public Sprite icon;
      public List<Item> items = new List<Item>();
    }

    [System.Serializable]
    public class ColorTabData {
      public PonyTabButton button;
      public Color colorDark, colorLight;
      public Material material;
      /// <summary>The colour's place in the list, the colour id saved with an item.</summary>
      [System.NonSerialized] public int index;
    }

    public class ItemWithColor {
      public readonly Item item;
      public readonly ColorTabData colorData;

      public ItemWithColor(Item item, ColorTabData colorData) {
        this.item = item;
        this.colorData = colorData;
      }
    }

    /// <summary>What the pony wears, in the menu and in every level.</summary>
    public static PonySkin ponySkin;

    public UIClickForwarder play, buyAll;
    [SerializeField] SkeletonAnimation pony;
    public List<ItemTab> tabs = new List<ItemTab>();
    public List<ColorTabData> colors = new List<ColorTabData>();
    [SerializeField] PonyItemButton itemButtonPrefab;
    [SerializeField] Transform itemsParent;

    readonly Subject<Unit> _onLockedItemClick = new Subject<Unit>();
    public IObservable<Unit> onLockedItemClick => _onLockedItemClick;

    readonly Dictionary<PonyItemButton, Item> buttons = new Dictionary<PonyItemButton, Item>();
    IRxVal<bool> unlockedAll;
    Future<LORVARELAds> ads;
    PonyUnlockables unlockables;
    ItemTab tab;
    ColorTabData color;

    public void init(IRxVal<bool> unlockedAll, Future<LORVARELAds> ads, ITLPIAB iab) {
      this.unlockedAll = unlockedAll;
      this.ads = ads;
      unlockables = new PonyUnlockables("pony-unlocked");
      ponySkin = new PonySkin(colors);
      ponySkin.readPrefs();
      for (var i = 0; i < colors.Count; i++) {
        var c = colors[i];
        c.index = i;
        c.button.uiClick().subscribe(_ => select(tab, c));
      }
      foreach (var t in tabs) {
        t.button.setIcon(t.icon);
        t.button.uiClick().subscribe(_ => select(t, color));
        foreach (var item in t.items) {
          var button = itemButtonPrefab.clone(parent: itemsParent);
          button.name = item.name;
          buttons.Add(button, item);
          button.uiClick().subscribe(_ => click(button));
        }
      }
      (tab, color) = (tabs[0], colors[0]);
      unlockedAll.subscribe(all => {
        buyAll.gameObject.SetActive(!all);
        select(tab, color);
      });
    }

    /// <summary>The pony's skeleton is made on its Awake, so it is dressed when the screen first shows.</summary>
    public void Start() { ponySkin.apply(pony); }

    bool locked(ItemWithColor item) =>
      item.item.lockType != PonyItemButton.LockType.UNLOCKED && !unlockedAll.value
      && !unlockables.isUnlocked(new PonyItemData(item));

    void select(ItemTab tab, ColorTabData color) {
      this.tab = tab;
      this.color = color;
      foreach (var t in tabs) t.button.setActive(t == tab);
      foreach (var c in colors) c.button.setActive(c == color);
      foreach (var pair in buttons) {
        var button = pair.Key;
        button.gameObject.SetActive(tab.items.Contains(pair.Value));
        button.item = new ItemWithColor(pair.Value, color);
        button.setEquipped(ponySkin.containsItem(pair.Value.name, color.index));
        button.setLockType(locked(button.item) ? pair.Value.lockType : PonyItemButton.LockType.UNLOCKED);
      }
    }

    void click(PonyItemButton button) {
      var item = button.item;
      var data = new PonyItemData(item);
      if (!locked(item)) {
        wear(data);
        button.sparkle();
        return;
      }
      var watching = item.item.lockType == PonyItemButton.LockType.GET_FREE
        ? ads.value.flatMap(a => a.showIncentivized()) : F.none<Future<bool>>();
      if (watching.isEmpty) _onLockedItemClick.push(F.unit);
      foreach (var watched in watching)
        watched.onComplete(completed => {
          if (!completed) return;
          unlockables.unlock(data);
          wear(data);
        });
    }

    /// <summary>
    /// One of each of eyes, hair, tail, head and the body colour is always worn, so a click swaps
    /// it; a sticker is swapped or taken off; other items are put on or taken off.
    /// </summary>
    void wear(PonyItemData item) {
      var category = PonySkin.getItemCategory(item.name);
      var exactlyOne = PonySkin.mustContainExactlyOne.Contains(category) || item.name == PonySkin.NAME_BODY;
      if (!exactlyOne && ponySkin.containsItem(item.name, item.colorId)) ponySkin.removeItem(item.name);
      else {
        if (exactlyOne || PonySkin.canContainOneOrZero.Contains(category)) ponySkin.removeWithPrefix(category);
        ponySkin.setItem(item.name, item.colorId);
      }
      ponySkin.savePrefs();
      ponySkin.apply(pony);
      select(tab, color);
    }
  }
}
