/*
 * Sets up the start screen's optional buttons and logo. The more-games and rate buttons start
 * hidden. More-games appears only after the config future completes with its flag on, and rate
 * depends on its flag alone. A click either opens the configured link and logs an analytics event,
 * or shows the rate prompt.
 */
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens {
  public class StartScreen : Screen {
    public UIClickForwarder start;
    public Image startImage;
    [SerializeField] UIClickForwarder moreGames;
    [SerializeField] UIClickForwarder rate;

    public void init(RateUs rateUs, Future<LORVARELConfig> lorvarelConfig, Option<GameObject> logoUiPrefab) {
      // Hiding both first keeps them off when a flag is off or the config never completes.
      moreGames.gameObject.SetActive(false);
      rate.gameObject.SetActive(false);
      lorvarelConfig.onComplete(lorvarelCfg => {
        if (gameConfig.general.startScreenMoreGamesEnabled) {
          moreGames.gameObject.SetActive(true);
          moreGames.onClick.subscribe(_ => openUrl(lorvarelCfg.links.moreGames, analytics.client));
        }
      });
      if (gameConfig.general.startScreenRateUsEnabled) {
        rate.gameObject.SetActive(true);
        rate.onClick.subscribe(_ => {
          analytics.buttonEvent("rate star");
          rateUs.show(true);
        });
      }

      // The option yields zero or one prefab, so at most one logo is created. Passing false keeps
      // its local layout under this screen.
      foreach (var logoPrefab in logoUiPrefab) {
        var logoGo = Instantiate(logoPrefab);
        logoGo.transform.SetParent(transform, false);
      }

    }

    /// <summary>
    /// The link opens before the analytics event is sent.
    /// </summary>
    static void openUrl(string url, IGAClient analytics) {
      Application.OpenURL(url);
      analytics.Event(new GAEvent(
        "Link clicked", url, null, default(int?), null, null, default(Option<GAReferrer>)
      ));
    }

  }
}
