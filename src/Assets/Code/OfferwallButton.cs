/*
 * Offerwall button whose image stays hidden until the offerwall reports ready. Clicks are ignored
 * while hidden; otherwise they log an analytics event and show the offerwall.
 */
using Assets.Code.Init;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code {
  public class OfferwallButton : MonoBehaviour {
    public UIClickForwarder button;
    public Image image;

    private void Awake() {
      image.enabled = false;
    }

    public void init(GameHandledOfferwallFns gameHandled, Analytics analytics) {
      gameHandled.isReady.subscribe(ready => image.enabled = ready);
      button.onClick.subscribe(_ => {
        // The image's enabled state doubles as the readiness flag.
        if (!image.enabled) return;
        analytics.buttonEvent("Offerwall-click-fixed");
        gameHandled.show();
      });
    }
  }
}
