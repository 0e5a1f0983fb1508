/*
 * An achievement row with an extra marker object for an achievement earned earlier.
 */
using UnityEngine;

namespace Assets.Code.Screens.Bindings
{
	public class AchievementInfoEndLevelBinding : AchievementInfoBinding
	{
		public GameObject checkGotPreviously;
	}

}
