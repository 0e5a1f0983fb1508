using Assets.Code.Models;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens {
  /// <summary>The screen over a running level; tells when the level ends.</summary>
  public class PlayScreen : Screen {
    public new Camera camera;
    public PlayUI.PlayUI controls;
    Car playedCar;

    readonly Subject<LevelCompletedData> _finished = new Subject<LevelCompletedData>();
    public IObservable<LevelCompletedData> finished => _finished;

    public enum PlayState { PLAYING, FINISHED }
    readonly RxRef<PlayState> _state = new RxRef<PlayState>(PlayState.PLAYING);
    public IRxVal<PlayState> state => _state;

    /// <summary>What the player asks of the car in one physics step.</summary>
    public struct CarInput {
      public readonly bool accelerate, goBack;
      public readonly float tilt;

      public CarInput(bool accelerate, bool goBack, float tilt) {
        this.accelerate = accelerate;
        this.goBack = goBack;
        this.tilt = tilt;
      }
    }

    static PlayScreen initialized;
    static Act<PlayScreen> waitingForInit;

    /// <summary>Runs now if a play screen is already initialized, else on the next init.</summary>
    public static void onPlayScreenInitialized(Act<PlayScreen> act) {
      if (initialized) act(initialized);
      else waitingForInit += act;
    }

    public Screen init(BaseCar car, Option<CarSprites> carSprites, WorldBinding world, string label, LevelId levelId) {
      _state.value = PlayState.PLAYING;
      if (playedCar) Destroy(playedCar.gameObject);
      playedCar = car is Car carPrefab ? Instantiate(carPrefab) : null;
      if (playedCar) playedCar.init(true);
      initialized = this;
      var waiting = waitingForInit;
      waitingForInit = null;
      waiting?.Invoke(this);
      return this;
    }

    public void FixedUpdate() {
      if (!playedCar || _state.value != PlayState.PLAYING) return;
      var input = controls.fixedUpdateControls();
      playedCar.updatePhysicsInner(input.accelerate, input.goBack, input.tilt);
    }
  }
}
