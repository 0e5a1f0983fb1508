using Assets.Code.Models;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens.ScreenElements {
  /// <summary>The level buttons of a level select screen.</summary>
  public class LevelSelectPanelBase : MonoBehaviour {
    protected readonly Subject<LevelId> _levelButtonClick = new Subject<LevelId>();
    public Observable<LevelId> levelButtonClick => _levelButtonClick;
  }
}
