/*
 * Map-style level button. Its stars show only for playable levels, and each star's sprite shows
 * whether it was earned. The background sprite is chosen by which world block of levelsPerWorld
 * the level falls in, and a separate sprite is used while the level is locked.
 */
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code {
  class LevelButtonAdvancedMap : LevelButton {
      public Image star1;
      public Image star2;
      public Image star3;
      public Image specialStar;
      public Sprite activeNormal;
      public Sprite inactive;
      public Sprite activeSpecial;
      public Sprite inactiveBack;
      public Sprite[] backgrounds;
      public int levelsPerWorld;
      
      public override void setWorld(WorldModel world, LevelId levelId) {
         setLevelId(levelId);
         var completed = world.getCompletedAchievements(levelId);
         var isLevelActive = world.canPlayLevel( levelId );
         setStar(star1, activeNormal, completed._1, isLevelActive);
         setStar(star2, activeNormal, completed._2, isLevelActive);
         setStar(star3, activeNormal, completed._3, isLevelActive);
         setStar(specialStar, activeSpecial, completed._4, isLevelActive);
         var isActive = world.canPlayLevel( levelId );
         label.gameObject.SetActive(isActive);
         if (lockImage) lockImage.gameObject.SetActive(!isActive);
         // levelsPerWorld must be nonzero. E.g. with 10 per world, level 23 picks index 2. Any
         // index past the array is clamped to the last background.
         var backgroundIndex = Mathf.Clamp(levelId.value / levelsPerWorld, 0, backgrounds.Length - 1);
         var worldBackground = backgrounds[backgroundIndex];
         background.sprite = isActive ? worldBackground : inactiveBack;
      }
      
      /// <summary>
      /// Locked levels hide their stars. Unlocked levels show every star, using the active sprite
      /// if earned and the inactive one if not.
      /// </summary>
      private void setStar(Image image, Sprite active, bool got, bool levelUnlocked) {
         image.gameObject.SetActive(levelUnlocked);
         image.sprite = got ? active : inactive;
      }
   }
}
