/*
 * Builds modal dialogs on top of the pooled floating window and keeps each open one on a static
 * stack, so the back key closes the most recent. run and runInput construct the dialog and let the
 * binding build the buttons, which returns a stream of button actions. setup then subscribes to
 * that stream, plays a slide-in tween and pushes the dialog. A button press or handleBack pops the
 * stack and closes the dialog. Closing hides the overlay and slides the dialog out, and the
 * binding goes back to the pool once that tween completes.
 */
using System.Collections.Generic;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using DG.Tweening;
using UnityEngine;

namespace Assets.Code.Screens.Dialog {
  public class ModalDialog : FloatingWindow {
    public enum Button { CLOSE, BUTTON1, BUTTON2 };
    public enum ButtonColor { GREEN, ORANGE };

    /// <summary>
    /// Open dialogs with the most recently shown on top; shared by every ModalDialog, input dialogs
    /// included.
    /// </summary>
    static readonly Stack<ModalDialog> stack = new Stack<ModalDialog>();

    /// <summary>
    /// Returns true when an open dialog was popped and closed, and false on an empty stack so the
    /// caller can handle back itself.
    /// </summary>
    public static bool handleBack() {
      if (stack.Count == 0) return false;
      else {
        var md = stack.Pop();
        md.close();
        return true;
      }
    }

    public abstract class ButtonAction {  }

    public class BA_NoOp : ButtonAction {
      /// <summary>
      /// The private constructor keeps instance as the only BA_NoOp, which is used as the default
      /// action for buttons given none.
      /// </summary>
      BA_NoOp() {  }

      public static readonly BA_NoOp instance = new BA_NoOp();
    }

    public class BA_Code : ButtonAction {
      public readonly Act onClick;

      public BA_Code(Act onClick) {
        this.onClick = onClick;
      }
    }

    public IObservable<ButtonAction> onButton { get; private set; }

    protected ModalDialog(GameObjectPool<DialogBinding> pool, Vector2 size) : base(pool, size) {}

    public static ModalDialog run(
      string text,
      These<ButtonData, ButtonData> buttons, 
      GameObjectPool<DialogBinding> pool,
      Option<ButtonAction> showClose = new Option<ButtonAction>(),
      Vector2 size = new Vector2()
    ) {
      var md = new ModalDialog(pool, size);
      setup(md, md.binding.setupForModalDialog(text, buttons, showClose));
      return md;
    }

    /// <summary>
    /// Each dialog reacts to its first button only: it unsubscribes, pops itself, runs the code
    /// action and closes.
    /// </summary>
    protected static void setup(ModalDialog md, IObservable<ButtonAction> onButton) {
      md.onButton = onButton;
      md.onButton.subscribe((a, sub) => {
        sub.unsubscribe();
        stack.Pop();
        (a as BA_Code)?.onClick();
        md.close();
      });

      md.startAnimation();

      stack.Push(md);
    }

    void startAnimation() {
      // From() makes the tween start 1000 units up and move to the current position.
      // SetUpdate(true) runs it on unscaled time, so it still plays when the time scale is zero.
      gameObject.transform.DOLocalMoveY(1000f, binding.animationDuration)
        .SetUpdate(true)
        .From();
    }

    void close() {
      binding.overlay.gameObject.SetActive(false);

      // Dispose runs only after the slide-out finishes, so the binding does not go back to the
      // pool while it is still animating.
      gameObject.transform.DOLocalMoveY(-1000f, binding.animationDuration)
        .SetUpdate(true)
        .OnComplete(Dispose);
    }

    public struct ButtonCommonData {
      public readonly string text;
      public readonly ButtonColor color;

      public ButtonCommonData(string text, ButtonColor color) {
        this.text = text;
        this.color = color;
      }
    }

    public struct ButtonData {
      public readonly ButtonCommonData common;
      public readonly ButtonAction action;

      public ButtonData(ButtonCommonData common, ButtonAction action = null) {
        this.common = common;
        // A null action becomes the shared no-op, so action is never null.
        this.action = action ?? BA_NoOp.instance;
      }

      public ButtonData(string text, ButtonColor color, ButtonAction action = null)
        : this(new ButtonCommonData(text, color), action) {}
    }
  }

  public class ModalInputDialog : ModalDialog {
    /// <summary>
    /// Input-dialog counterpart of ModalDialog.ButtonData: the action is computed from a string
    /// instead of being fixed.
    /// </summary>
    public struct ButtonData {
      public readonly ButtonCommonData common;
      public readonly Fn<string, ButtonAction> action;

      public ButtonData(ButtonCommonData common, Fn<string, ButtonAction> action = null) {
        this.common = common;
        // A null function is replaced by one that ignores its argument and returns the shared
        // no-op.
        this.action = action ?? (_ => BA_NoOp.instance);
      }

      public ButtonData(string text, ButtonColor color, Fn<string, ButtonAction> action = null) 
        : this(new ButtonCommonData(text, color), action) {}
    }

    protected ModalInputDialog(GameObjectPool<DialogBinding> pool, Vector2 size) : base(pool, size) {}

    public static ModalInputDialog runInput(
      string text, string placeholderText,
      These<ButtonData, ButtonData> buttons, GameObjectPool<DialogBinding> pool,
      Option<ButtonAction> showClose = new Option<ButtonAction>(),
      Vector2 size = new Vector2()
    ) {
      var md = new ModalInputDialog(pool, size);
      setup(md, md.binding.setupForModalInputDialog(text, placeholderText, buttons, showClose));
      return md;
    }
  }
}
