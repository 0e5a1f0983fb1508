using Assets.Code.Models;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens {
  /// <summary>
  /// Shows the same car select prefab whatever the world. It relays the current screen's car clicks
  /// through its own subject, so listeners subscribe to the forwarder rather than to a screen
  /// instance.
  /// </summary>
  public class CarSelectScreenForwarder : ScreenForwarder<CarSelectScreen> {
    [SerializeField] CarSelectScreen screenPrefab;

    readonly Subject<CarsSkinModel> _carClick = new Subject<CarsSkinModel>();
    public IObservable<CarsSkinModel> carClick => _carClick;

    protected override CarSelectScreen getScreen(WorldModel world) => screenPrefab;
    protected override void initScreen() => currentScreen.carClick.subscribe(_carClick.push);
    protected override string screenName => "Car Select";
  }
}
