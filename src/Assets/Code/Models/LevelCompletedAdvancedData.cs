/*
 * Holds the flip counts and perfect-run flag from a finished level, which LevelCompletedData reads
 * for its flip achievements.
 */
namespace Assets.Code.Models {
  public class LevelCompletedAdvancedData {
    public readonly int backflips;
    public readonly int frontflips;
    public readonly bool perfectRun;
  
    public LevelCompletedAdvancedData(int backflips, int frontflips, bool perfectRun) {
      this.backflips = backflips;
      this.frontflips = frontflips;
      this.perfectRun = perfectRun;
    }
  }
}
