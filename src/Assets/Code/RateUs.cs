using Assets.Code.Configuration;
using Assets.Code.Screens.Dialog;
using Assets.Code.Utils;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace Assets.Code {
  /// <summary>
  /// Asks the player to rate the game: when asked to (force), or after a level once the config's
  /// delay has passed since the start and since the last ask, until the player rates.
  /// </summary>
  public class RateUs : MonoBehaviour {
    Future<LORVARELConfig> lorvarelConfig;
    GameConfigBase gameConfig;
    GameObjectPool<DialogBinding> pool;
    PrefVal<bool> rated;
    float lastAsked;
    ModalDialog shown;

    public void init() {
      rated = PrefVal.player.boolean("rate-us-rated", false);
      lastAsked = Time.realtimeSinceStartup;
    }

    public void init(Future<LORVARELConfig> lorvarelConfig, GameConfigBase gameConfig, GameObjectPool<DialogBinding> pool) {
      this.lorvarelConfig = lorvarelConfig;
      this.gameConfig = gameConfig;
      this.pool = pool;
    }

    public void show(bool force = true) {
      if (shown != null) return;
      if (!force && (rated.read || Time.realtimeSinceStartup - lastAsked < gameConfig.rateUs.delayTime)) return;
      lastAsked = Time.realtimeSinceStartup;
      shown = ModalDialog.run(
        "Do you like the game?\nPlease rate it!",
        F.these(
          new ModalDialog.ButtonData("Later", ModalDialog.ButtonColor.ORANGE, new ModalDialog.BA_Code(() => shown = null)),
          new ModalDialog.ButtonData("Rate", ModalDialog.ButtonColor.GREEN, new ModalDialog.BA_Code(() => {
            shown = null;
            lorvarelConfig.value.each(cfg => {
              rated.write(true);
              Application.OpenURL(cfg.links.rate);
            });
          }))
        ),
        pool
      );
    }

    /// <summary>Closes the dialog if it is still open (it is the newest one).</summary>
    public void hide() {
      if (shown == null) return;
      shown = null;
      ModalDialog.handleBack();
    }
  }
}
