/*
 * setActive shows exactly one of the active and inactive star objects.
 */
using UnityEngine;

namespace Assets.Code.Screens.Bindings
{
	public class SmallStarBinding : MonoBehaviour
	{
		public GameObject activeGO;
		public GameObject inactiveGO;

		public void setActive(bool active)
		{
			activeGO.SetActive(active);
			inactiveGO.SetActive(!active);
		}
	}
}
