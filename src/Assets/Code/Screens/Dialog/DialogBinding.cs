/*
 * Fills one dialog window for three uses: a floating text, a modal dialog with up to two buttons,
 * and a modal dialog with an input field. Every setup first shows the window with all controls
 * hidden, then turns on only what the call asks for. It returns a subject that receives the action
 * of the button or close control that was clicked.
 */
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Dialog {
  /// <summary>The dialog window: its text, up to two buttons, an input field and a close button.</summary>
  public class DialogBinding : MonoBehaviour {
    public float animationDuration = .3f;
    public GameObject overlay;
    public Text text;
    public UIClickForwarder button1, button2, close;
    public Text button1Text, button2Text, placeholder;
    public InputField input;

    /// <summary>
    /// Hides every control so that nothing an earlier modal setup turned on stays visible.
    /// </summary>
    public void setupForFloatingWindow(string text) {
      show(text);
      button1.gameObject.SetActive(false);
      button2.gameObject.SetActive(false);
      close.gameObject.SetActive(false);
      input.gameObject.SetActive(false);
    }

    public IObservable<ModalDialog.ButtonAction> setupForModalDialog(
      string text, These<ModalDialog.ButtonData, ModalDialog.ButtonData> buttons,
      Option<ModalDialog.ButtonAction> showClose
    ) {
      setupForFloatingWindow(text);
      var clicks = new Subject<ModalDialog.ButtonAction>();
      // thisValue and thatValue each hold at most one button. So button1 appears only when a first
      // button is given, and button2 only when a second is.
      foreach (var b in buttons.thisValue) setupButton(button1, button1Text, b.common, () => b.action, clicks);
      foreach (var b in buttons.thatValue) setupButton(button2, button2Text, b.common, () => b.action, clicks);
      setupClose(showClose, clicks);
      return clicks;
    }

    public IObservable<ModalDialog.ButtonAction> setupForModalInputDialog(
      string text, string placeholder,
      These<ModalInputDialog.ButtonData, ModalInputDialog.ButtonData> buttons,
      Option<ModalDialog.ButtonAction> showClose
    ) {
      setupForFloatingWindow(text);
      input.gameObject.SetActive(true);
      // Cleared so that text typed into an earlier input dialog does not carry over.
      input.text = "";
      this.placeholder.text = placeholder;
      var clicks = new Subject<ModalDialog.ButtonAction>();
      // The action is called when the button is clicked, so it gets the text in the field at that
      // moment.
      foreach (var b in buttons.thisValue) setupButton(button1, button1Text, b.common, () => b.action(input.text), clicks);
      foreach (var b in buttons.thatValue) setupButton(button2, button2Text, b.common, () => b.action(input.text), clicks);
      setupClose(showClose, clicks);
      return clicks;
    }

    void show(string text) {
      gameObject.SetActive(true);
      overlay.SetActive(true);
      this.text.text = text;
    }

    void setupClose(Option<ModalDialog.ButtonAction> showClose, Subject<ModalDialog.ButtonAction> clicks) {
      // The close button shows only when a close action is given, and it pushes that action once.
      close.gameObject.SetActive(showClose.isDefined);
      foreach (var action in showClose) close.onClick.subscribe((_, sub) => { sub.unsubscribe(); clicks.push(action); });
    }

    /// <summary>The button's click pushes its action once; the dialog is closed after it.</summary>
    static void setupButton(
      UIClickForwarder button, Text label, ModalDialog.ButtonCommonData data, Fn<ModalDialog.ButtonAction> action,
      Subject<ModalDialog.ButtonAction> clicks
    ) {
      button.gameObject.SetActive(true);
      label.text = data.text;
      button.onClick.subscribe((_, sub) => { sub.unsubscribe(); clicks.push(action()); });
    }
  }
}
