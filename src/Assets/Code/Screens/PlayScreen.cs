using Assets.Code.Models;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens {
  /// <summary>The screen over a running level; tells when the level ends.</summary>
  public class PlayScreen : Screen {
    public new Camera camera;

    readonly Subject<LevelCompletedData> _finished = new Subject<LevelCompletedData>();
    public IObservable<LevelCompletedData> finished => _finished;

    public Screen init(BaseCar car, Option<CarSprites> carSprites, WorldBinding world, string label, LevelId levelId) {
      return this;
    }
  }
}
