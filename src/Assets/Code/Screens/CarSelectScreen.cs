/*
 * Lists a world's cars as cloned buttons, with the car chosen last moved to the front. That choice
 * is a player pref per world. It is written when an unlocked car is clicked and read each time the
 * pages are rebuilt.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Models;
using Assets.Code.Screens.Forwarded;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens {
  /// <summary>The world's cars, the last chosen first; locked ones say so.</summary>
  public class CarSelectScreen : ForwardedScreen {
    [SerializeField] CarButton carButton;

    readonly Subject<CarsSkinModel> _carClick = new Subject<CarsSkinModel>();
    public IObservable<CarsSkinModel> carClick => _carClick;

    readonly List<CarButton> buttons = new List<CarButton>();
    PrefVal<string> lastCar;

    protected override void init() {
      // The pref key includes the world's prefix. The empty default matches no sku, so the sorted
      // order stays as it is.
      lastCar = PrefVal.player.str("last-car|" + world.binding.prefix, "");
      carButton.gameObject.SetActive(false);
      initPages();
    }

    public void saveLastCar(string sku) => lastCar.write(sku);

    public void initPages() {
      foreach (var b in buttons) Destroy(b.gameObject);
      buttons.Clear();
      // OrderBy on a bool puts false first and is stable, so the last car leads and the others
      // keep their sorted order.
      var cars = world.getSortedCarsSkinModels().OrderBy(c => c.purchaseInfo.sku != lastCar.read);
      foreach (var car in cars) {
        var button = carButton.clone(parent: carButton.transform.parent);
        button.name = car.prefab.name;
        button.setCar(car.prefab);
        button.gameObject.SetActive(true);
        car.isUnlocked.subscribe(unlocked =>
          button.carName.text = car.iapData.defaultLanguageListing.title + (unlocked ? "" : " (locked)")
        );
        button.uiClick().subscribe(_ => {
          // Only unlocked cars are remembered, but every click, locked cars included, is pushed to
          // listeners.
          if (car.isUnlocked.value) saveLastCar(car.purchaseInfo.sku);
          _carClick.push(car);
        });
        buttons.Add(button);
      }
    }
  }
}
