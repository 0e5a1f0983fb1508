/*
 * Fills the level info panel for one level. In setLevel, slot 1 shows level completion, slots 2
 * and 3 carry the level's two configured achievements, and slot 4 shows the perfect run.
 */
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Bindings {
	public class LevelInfoPanelBinding : MonoBehaviour, IMB_Awake {
		public Text levelName;

		public AchievementInfoBinding achievement1;
		public AchievementInfoBinding achievement2;
		public AchievementInfoBinding achievement3;
		public AchievementInfoBinding achievement4;

		public GameObject playButton;

		public GameObject closeButton;

		public void setLevel(LevelId levelId, WorldModel world) {
			// Level ids are zero-based, so value 0 shows as "Level 1".
			levelName.text = "Level " + (levelId.value + 1);

			var achievs = world.binding.getAchievements(levelId);
			var completedAchievs = world.getCompletedAchievements(levelId);

			achievement1.checkActive.SetActive(completedAchievs._1);
			achievement2.checkActive.SetActive(completedAchievs._2);
			achievement3.checkActive.SetActive(completedAchievs._3);
			achievement4.checkActive.SetActive(completedAchievs._4);

			achievement2.text.text = achievs.achievement1.description();
			achievement3.text.text = achievs.achievement2.description();

			achievement1.setIconLevelFinished();
			achievement2.setIconAchievement(achievs.achievement1.type);
			achievement3.setIconAchievement(achievs.achievement2.type);
			achievement4.setIconPerfect();
		}

		public void Awake()
		{
			// The texts of slots 1 and 4 do not depend on the level, so they are set here, and
			// setLevel fills only the texts of slots 2 and 3.
			achievement1.text.text = "Level Completed";
			achievement4.text.text = "Perfect Run";
		}

	}
}
