using com.beltelor.LORVARELLib.Functional;

namespace Assets.Code.Init {
  /// <summary>Tells its listeners when each stage starts and finishes.</summary>
  public class StageReporting<Stage> {
    readonly Act<Stage> onStart, onFinish;

    public StageReporting(Act<Stage> onStart, Act<Stage> onFinish) {
      this.onStart = onStart;
      this.onFinish = onFinish;
    }

    public void start(Stage stage) => onStart(stage);
    public void finish(Stage stage) => onFinish(stage);
  }
}
