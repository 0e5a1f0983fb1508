/*
 * Wires the settings screen's controls in init. Close pushes a Back button event. Restore
 * purchases appears on iOS only, once the billing support check completes with a value. The redeem
 * code line shows only off iOS when a batch is given, and the redeem field is emptied on each
 * init.
 */
using DG.Tweening;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.UI;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens {
public class SettingsScreen : Screen {
  public UIClickForwarder
    restorePurchases, redeemCode,
    close;
  [SerializeField] GameObject redeemCodeLine;
  public InputField redeemField;

  public void init(Option<BatchOps> batch, ITLPIAB iab) {
    // Hidden up front, so it stays hidden off iOS and until the billing check completes with a
    // value.
    restorePurchases.gameObject.SetActive(false);
    // Restore purchases is an iOS only feature
    if (AppUtils.targetPlatform == AppTargetPlatform.iOS) {
      iab.billingSupported.onComplete(
        iabOpt => {
          iabOpt.each(supportedIab => {
            restorePurchases.onClick.subscribe(_ => {
              analytics.buttonEvent("Restore purchases");
              supportedIab.restorePurchases();
            });
          });
          // The button's visibility follows whether the billing check returned a supported
          // instance.
          restorePurchases.gameObject.SetActive(iabOpt.isDefined);
        }
      );
    }

    close.onClick.subscribe(_ => eventStream.push(
      new Events.ScreenEventButton(Events.ScreenEventButton.ButtonType.Back)));

    redeemField.text = "";
    redeemCodeLine.gameObject.SetActive(
      AppUtils.targetPlatform != AppTargetPlatform.iOS && batch.isDefined
    );
  }
}
}
