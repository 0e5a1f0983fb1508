/*
 * Three player-pref booleans exposed as reactive references. Sounds and music default to on and
 * accelerometer controls to off.
 */
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code
{
    static class Settings
    {
        public static RxRef<bool> soundsEnabled =
          PrefVal.player.boolean("sounds-enabled", defaultValue: true, cached: true).toRxRef();
        public static RxRef<bool> musicEnabled =
          PrefVal.player.boolean("music-enabled", defaultValue: true, cached: true).toRxRef();
        public static RxRef<bool> accelerometerControls =
          PrefVal.player.boolean("accelerometer-controls", defaultValue: false, cached: true).toRxRef();
    }
}
