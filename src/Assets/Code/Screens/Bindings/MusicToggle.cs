/*
 * Flips the music setting on each click and mirrors the setting's current value in the toggle's
 * enabled and disabled objects.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Extensions;

namespace Assets.Code.Screens.Bindings {
	public class MusicToggle : ToggleBinding, IMB_Start {
		public void Start() {
			uiClick.subscribe(_ => Settings.musicEnabled.value = !Settings.musicEnabled.value);
			Settings.musicEnabled.subscribeWhileAlive(this, setEnabled);
		}
	}
}
