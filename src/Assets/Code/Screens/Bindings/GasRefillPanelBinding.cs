/*
 * Holds the gas refill panel's widgets. freeRefillEnabled either shows the free refill button
 * alone, or hides it and shows the buy and watch-video options instead.
 */
using com.beltelor.LORVARELLib.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Bindings
{
	public class GasRefillPanelBinding : MonoBehaviour
	{
		public Text timeUntilRefill;

		public UIClickForwarder freeRefill;
		public UIClickForwarder buyRefill;
		public UIClickForwarder watchVideo;

		public GameObject closeButton;

		public void freeRefillEnabled(bool enabled)
		{
			freeRefill.gameObject.SetActive(enabled);
			buyRefill.gameObject.SetActive(!enabled);
			watchVideo.gameObject.SetActive(!enabled);
		}

	}
}
