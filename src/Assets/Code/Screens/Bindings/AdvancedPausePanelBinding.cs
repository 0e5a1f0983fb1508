/*
 * Only holds references to the pause panel's settings controls, navigation buttons and their check
 * and on/off indicators; it has no logic of its own.
 */
using UnityEngine;

namespace Assets.Code.Screens.Bindings
{
	public class AdvancedPausePanelBinding : MonoBehaviour
	{
		public GameObject sound;
		public GameObject music;
		public GameObject tilt;
		public GameObject touch;

		public GameObject home;
		public GameObject restart;
		public GameObject resume;

		public GameObject tiltCheck;
		public GameObject touchCheck;

		public GameObject soundOn;
		public GameObject soundOff;
		public GameObject musicOn;
		public GameObject musicOff;
	}
}
