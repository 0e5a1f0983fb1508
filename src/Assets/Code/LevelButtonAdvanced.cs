/*
 * Button variant that shows one image per completed achievement and toggles the label, optional
 * lock image and optional background by playability. It applies no world style or sprites.
 */
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code {
  public class LevelButtonAdvanced : LevelButton {
    public Image star1;
    public Image star2;
    public Image star3;
    public Image specialStar;
    
    public override void setWorld(WorldModel world, LevelId levelId) {
      setLevelId(levelId);
      var completed = world.getCompletedAchievements(levelId);
      setStar(star1, completed._1);
      setStar(star2, completed._2);
      setStar(star3, completed._3);
      setStar(specialStar, completed._4);
      var isActive = world.canPlayLevel( levelId );
      label.gameObject.SetActive(isActive);
      if (lockImage) lockImage.gameObject.SetActive(!isActive);
      if (background) background.enabled = isActive;
    }
    
    /// <summary>
    /// A star is visible only when its achievement is completed.
    /// </summary>
    private static void setStar(Image image, bool got) {
      image.gameObject.SetActive(got);
    }
  }
}
