/*
 * Shows a button per world, cloned from a hidden template and named after the world's prefix, and
 * pushes the clicked world. Each button's Text is kept with its world so refresh can rewrite the
 * titles. It adds "(locked)" for worlds that are neither unlocked nor timed-unlocked. refresh runs
 * after init and every time the screen is enabled.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using Assets.Code.Models;
using Assets.Code.Screens.Unlock;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens {
  /// <summary>A button per world; locked worlds say so.</summary>
  public class WorldSelectScreen : Screen, IHasBuyWholeGameButton {
    [SerializeField] UIClickForwarder worldButton;
    public UIClickForwarder buyAll;
    public UIClickForwarder buyAllContent => buyAll;

    readonly Subject<WorldModel> _worldClick = new Subject<WorldModel>();
    public IObservable<WorldModel> worldClick => _worldClick;

    readonly List<KeyValuePair<WorldModel, Text>> labels = new List<KeyValuePair<WorldModel, Text>>();

    public void init(ImmutableArray<WorldModel> worlds) {
      worldButton.gameObject.SetActive(false);
      foreach (var world in worlds) {
        var button = worldButton.clone(parent: worldButton.transform.parent);
        button.name = world.binding.prefix;
        button.gameObject.SetActive(true);
        button.onClick.subscribe(_ => _worldClick.push(world));
        labels.Add(new KeyValuePair<WorldModel, Text>(world, button.gameObject.EnsureComponent<Text>()));
      }
      refresh();
    }

    /// <summary>
    /// Reruns whenever the screen is enabled, so unlocks made meanwhile show up. Before init the
    /// list is empty and nothing happens.
    /// </summary>
    void OnEnable() => refresh();

    public void refresh() {
      foreach (var kv in labels)
        kv.Value.text = kv.Key.binding.iapData.defaultLanguageListing.title + (kv.Key.isUnlocked || kv.Key.isUnlockedTimed ? "" : " (locked)");
    }
  }
}
