using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Utilities;

namespace Assets.Code.Screens.enums {
  public enum ScreensEnum { Start, Play, LevelFinished, CarSelect }

  public static class ScreenEnum2 {
    /// <summary>The screen named as the enum names it ("LevelFinished"); None for any other name.</summary>
    public static Option<ScreensEnum> getEnumFromScreenName(string name) {
      return EnumUtils.GetValues<ScreensEnum>().find(e => e.ToString() == name);
    }
  }
}
