/*
 * Records, for each star of a finished level, whether it was earned now, earned earlier or never
 * earned, plus whether a new record was set.
 */
namespace Assets.Code.Models {
  public class AdvancedLevelResult {
    public enum StarState {
      GOT_NOW, GOT_BEFORE, NEVER_GOT
    }
    
    public readonly StarState star1, star2, star3, specialStar;
    public readonly bool newRecord;
    
    public AdvancedLevelResult(StarState star1, StarState star2, StarState star3, StarState specialStar, bool newRecord) {
      this.star1 = star1;
      this.star2 = star2;
      this.star3 = star3;
      this.specialStar = specialStar;
      this.newRecord = newRecord;
    }

    public static StarState calcStarState(bool completedBefore, bool completedNow) {
      // Completing now takes precedence, so a star earned both before and now reads GOT_NOW.
      if (completedNow) return StarState.GOT_NOW;
      if (completedBefore) return StarState.GOT_BEFORE;
      return StarState.NEVER_GOT;
    }
  }
}
