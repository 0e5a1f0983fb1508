/*
 * Holds a world's data, set in the inspector, and answers three questions from it: each level's
 * two achievements, their text, and a level's scene name. init must run before getAchievements is
 * asked about levels past the serialized list.
 */
using System;
using Assets.Code.Models;
using Assets.Code.Screens.Forwarded;
using Assets.Code.Utils;
using com.beltelor.LORVARELGame.Purchases;
using UnityEngine;
using UnityEngine.Audio;

namespace Assets.Code {
  /// <summary>A world's data: its levels, cars, art, physics and store item.</summary>
  public class WorldBinding : MonoBehaviour {
    public enum AchievementType { TIME, STAR, BACKFLIPS, FRONTFLIPS }

    [Serializable]
    public struct Achievment {
      public AchievementType type;
      public int value;

      /// <summary>
      /// TIME reads its value as seconds and STAR ignores it. The default case covers FRONTFLIPS
      /// and any other value.
      /// </summary>
      public string description() {
        switch (type) {
          case AchievementType.TIME: return $"Finish in {value} s";
          case AchievementType.STAR: return "Collect the star";
          case AchievementType.BACKFLIPS: return $"Do {value} backflips";
          default: return $"Do {value} frontflips";
        }
      }
    }

    [Serializable]
    public struct LevelAchievements {
      public Achievment achievement1, achievement2;
    }

    public string prefix;
    public int numberOfLevels;
    public WorldCarType type;
    public bool advancedMode;
    public float gravity = -9.81f;
    public IAP iapData;
    public CarSprites[] cars;
    public BaseCar carPhysics;
    public Sprite playIcon, background;
    public Ferr2DT_TerrainMaterial terrain;
    public AudioMixerGroup backgroundAudioGroup;
    public LevelSelectScreen levelSelectScreenPrefab;
    public Sprite levelButtonImage, lockIcon, lockIconLevelSelect;
    public TextStyle levelNumberStyle, levelFinishTopStyle, levelFinishMiddleStyle;
    public LevelAchievements[] achievements;

    /// <summary>Gives every level an achievements entry, so levels without goals read as empty ones.</summary>
    public void init() {
      // Grows the array but never shrinks it. Added entries are default structs whose achievements
      // have type TIME and value 0.
      if (achievements.Length < numberOfLevels) Array.Resize(ref achievements, numberOfLevels);
    }

    /// <summary>
    /// Indexes by the zero-based id, so an id at or past the array length throws.
    /// </summary>
    public LevelAchievements getAchievements(LevelId levelId) => achievements[levelId.value];

    /// <summary>The level's scene name.</summary>
    public string getLevelLabel(LevelNumber levelNumber) => $"{prefix}-{levelNumber.value}";
  }
}
