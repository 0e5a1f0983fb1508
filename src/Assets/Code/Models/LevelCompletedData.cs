/*
 * Captures a finished level's stats and tests them against achievement goals. Building one with
 * won set also raises a finished-runs count stored in player prefs.
 */
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using System;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Models {
  public class LevelCompletedData {
    public readonly bool won;
    public readonly int coins;
    public readonly int achievementStars;
    public readonly int clickedGoTimes;
    public readonly float time;
    public readonly float averageFPS;
    public readonly float distance;
    public readonly Option<LevelCompletedAdvancedData> advanced;
    
    public readonly PrefVal<uint> finishedTimes;
    private const string FINISHED_TIMES = "finished-times";

    public LevelCompletedData(
      bool won, int coins, int achievementStars, int clickedGoTimes, float time, float averageFps,
      Option<LevelCompletedAdvancedData> advanced, float distance
    ) {
      this.won = won;
      this.coins = coins;
      this.achievementStars = achievementStars;
      this.clickedGoTimes = clickedGoTimes;
      this.time = time;
      this.advanced = advanced;
      this.distance = distance;
      this.averageFPS = averageFps;
      this.finishedTimes = PrefVal.player.unsingedInteger(FINISHED_TIMES, 0);
      // Every construction with won true writes the incremented count back, so building two
      // objects for one win counts it twice.
      if (won) finishedTimes.write(finishedTimes.value+1);
    }

    public bool checkAchievement(WorldBinding.Achievment achievement) {
      switch (achievement.type) {
        case WorldBinding.AchievementType.TIME:
          // Time is truncated toward zero first, so 30.9 s becomes 30 and meets a 30 s goal.
          return (int) time <= achievement.value;
        case WorldBinding.AchievementType.STAR:
          return this.achievementStars > 0;
        case WorldBinding.AchievementType.BACKFLIPS:
          // Flip goals read the advanced data through get, so they require that data to be
          // present.
          return this.advanced.get.backflips >= achievement.value;
        case WorldBinding.AchievementType.FRONTFLIPS:
          return this.advanced.get.frontflips >= achievement.value;
        default:
          // An unrecognised achievement type throws instead of counting as either met or missed.
          throw new ArgumentOutOfRangeException();
      }
    }
  }
}
