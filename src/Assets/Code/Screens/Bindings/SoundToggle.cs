/*
 * Flips the sound setting on each click and mirrors the setting's current value in the toggle's
 * enabled and disabled objects.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Extensions;

namespace Assets.Code.Screens.Bindings {
	public class SoundToggle : ToggleBinding, IMB_Start {
		public void Start() {
			uiClick.subscribe(_ => Settings.soundsEnabled.value = !Settings.soundsEnabled.value);
			Settings.soundsEnabled.subscribeWhileAlive(this, setEnabled);
		}
	}
}
