using Assets.Code.Models;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens {
  /// <summary>
  /// The screen over a running level; the camera follows the car, and the screen tells when the level
  /// ends. Each physics step while playing feeds the controls' input to the car, then the level is
  /// - won when the car's body reaches the level's finish line (its x);
  /// - lost when the body touches the terrain (the car crashed or turned over) or falls below the
  ///   level's bottom line (y = bottomLineZ).
  /// The state turns FINISHED at once and the car gets no more input; `finished` follows, after the
  /// level's finish delay if it uses one. The run's time counts to that moment, its distance is how
  /// far right the body got (nothing in a level collects coins or stars), and in advanced worlds each full turn of the body is a flip (backwards
  /// when counter-clockwise, as the car faces right); a perfect run is a win on one press of the gas.
  /// </summary>
  public class PlayScreen : Screen {
    public new Camera camera;
    public PlayUI.PlayUI controls;
    Car playedCar;
    Level level;
    bool advanced, going;
    float startTime, startX, lastAngle, turned;
    int frames, goClicks, backflips, frontflips;

    /// <summary>A finished level is left for good: back from the screen after it goes to level select.</summary>
    public override bool recordInHistory => false;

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
      level = FindObjectOfType<Level>();
      advanced = world.advancedMode;
      startTime = Time.time;
      frames = goClicks = backflips = frontflips = 0;
      going = false;
      turned = 0;
      if (playedCar) {
        startX = playedCar.body.transform.position.x;
        lastAngle = playedCar.body.transform.rotation.eulerAngles.z;
      }
      initialized = this;
      var waiting = waitingForInit;
      waitingForInit = null;
      waiting?.Invoke(this);
      return this;
    }

    public void FixedUpdate() {
      if (!playedCar || _state.value != PlayState.PLAYING) return;
      var input = controls.fixedUpdateControls();
      if (input.accelerate && !going) goClicks++;
      going = input.accelerate;
      playedCar.updatePhysicsInner(input.accelerate, input.goBack, input.tilt);
      var body = playedCar.body.transform;
      var angle = body.rotation.eulerAngles.z;
      turned += Mathf.DeltaAngle(lastAngle, angle);
      lastAngle = angle;
      if (turned >= 360) { backflips++; turned -= 360; }
      if (turned <= -360) { frontflips++; turned += 360; }
      if (body.position.x >= level.worldBindingLp.finishLine.position.x) end(true);
      else if (playedCar.body.IsTouchingLayers(1 << (int) SRLayers.Terrain) || body.position.y < level.bottomLineZ) end(false);
    }

    void end(bool won) {
      _state.value = PlayState.FINISHED;
      var time = Time.time - startTime;
      controls.completedLevel(time);
      var distance = Mathf.Max(0, playedCar.body.transform.position.x - startX);
      var advancedData = advanced
        ? new LevelCompletedAdvancedData(backflips, frontflips, won && goClicks == 1).some()
        : F.none<LevelCompletedAdvancedData>();
      System.Action report = () => _finished.push(new LevelCompletedData(
        won, 0, 0, goClicks, time, frames / Mathf.Max(time, Time.fixedDeltaTime), advancedData, distance
      ));
      if (level.useFinishDelay) ASync.WithDelay(level.finishDelaySeconds, this, report);
      else report();
    }

    public void Update() {
      if (_state.value == PlayState.PLAYING) frames++;
    }

    public void LateUpdate() {
      if (!playedCar) return;
      var p = playedCar.body.transform.position;
      camera.transform.position = new Vector3(p.x, p.y, camera.transform.position.z);
    }
  }
}
