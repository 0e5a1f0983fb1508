using Assets.Code.Models;

namespace Assets.Code.Screens {
  /// <summary>A part of a forwarded screen that shows its world.</summary>
  public interface IScreenElement {
    void init(WorldModel world);
  }

  /// <summary>A part of a screen that shows the Advanced edition's fuel.</summary>
  public interface IAdvancedScreenElement {
    void initAdvanced(AdvancedGameModel model);
  }
}
