/*
 * Owns the pool of dialog objects and offers shortcuts for common dialogs. createQuestion comes in
 * two forms. One takes two ready-made buttons. The other wraps a yes/no dialog in a Future that
 * completes with true from the yes button and false from the no button, through tryComplete.
 * createShortInfo shows a single-button dialog of reduced height.
 */
using Assets.Code.Screens.Dialog;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Factories {
  public class DialogFactory {

    public readonly GameObjectPool<DialogBinding> pool;

    public DialogFactory(RectTransform defaultParent, DialogBinding dialogPrefab) {
      // The pool gets a factory that instantiates the prefab and two callbacks: one reparents a
      // binding under defaultParent without keeping world position, and the other deactivates it.
      pool = new GameObjectPool<DialogBinding>(
        "Dialog pool",
        () => Object.Instantiate(dialogPrefab),
        binding => { binding.gameObject.transform.SetParent(defaultParent, false); },
        binding => binding.gameObject.SetActive(false)
      );
    }

    public ModalDialog createQuestion(
      string text,
      ModalDialog.ButtonData yesData,
      ModalDialog.ButtonData noData
    ) => ModalDialog.run(text, F.these(noData, yesData), pool);

    /// <returns>Whether you pressed yes or not.</returns>
    public Future<bool> createQuestion(
      string text,
      string yesText = "Yes",
      string noText = "No"
    ) =>
      Future<bool>.async(p => 
        createQuestion(text,
          new ModalDialog.ButtonData(yesText, ModalDialog.ButtonColor.GREEN, 
            new ModalDialog.BA_Code(() => p.tryComplete(true))),
          new ModalDialog.ButtonData(noText, ModalDialog.ButtonColor.ORANGE, 
            new ModalDialog.BA_Code(() => p.tryComplete(false)))
        )
      );

    /// <summary>
    /// With the default height the window is 600 wide by 200 high, because only the Y of
    /// DEFAULT_SIZE is replaced.
    /// </summary>
    public ModalDialog createShortInfo(
      string text,
      string buttonText = "Close",
      ModalDialog.ButtonColor color = ModalDialog.ButtonColor.ORANGE,
      float height = 200f,
      ModalDialog.ButtonAction action = null
    ) {
      // Explicit no-op default for the single button; ButtonData's constructor would apply the
      // same fallback.
      action = action ?? ModalDialog.BA_NoOp.instance;

      return ModalDialog.run(
        text,
        new ModalDialog.ButtonData(buttonText, color, action).thiz().t<ModalDialog.ButtonData>(),
        pool,
        size: FloatingWindow.DEFAULT_SIZE.withY(height)
      );
    }
  }
}
