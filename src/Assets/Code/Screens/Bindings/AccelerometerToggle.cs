/*
 * A toggle bound to one fixed accelerometer value: clicking writes enablesAccelerometer into the
 * setting, and the toggle shows enabled only while the setting equals that value.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Extensions;

namespace Assets.Code.Screens.Bindings {
	public class AccelerometerToggle : ToggleBinding, IMB_Start {
		public bool enablesAccelerometer;

		public void Start() {
			uiClick.subscribe(_ => Settings.accelerometerControls.value = enablesAccelerometer);

			Settings.accelerometerControls.subscribeWhileAlive(
				this, b => setEnabled(b ^ !enablesAccelerometer)
			);
		}
	}
}
