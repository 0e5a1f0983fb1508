/*
 * Keeps released views on a stack and hands back the most recently released one first, creating a
 * view only when the stack is empty. activateView runs on every borrow and disableView on every
 * release.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Functional;

namespace Assets.Code.Utils {
  /// <summary>Reuses released views; a new one is created only when none is free.</summary>
  public class GameObjectPool<T> {
    readonly string name;
    readonly Fn<T> createView;
    readonly Act<T> activateView, disableView;
    readonly Stack<T> free = new Stack<T>();

    public GameObjectPool(string name, Fn<T> createView, Act<T> activateView, Act<T> disableView) {
      this.name = name;
      this.createView = createView;
      this.activateView = activateView;
      this.disableView = disableView;
    }

    public T borrow() {
      var view = free.Count > 0 ? free.Pop() : createView();
      activateView(view);
      return view;
    }

    public void release(T view) {
      disableView(view);
      // Nothing checks for duplicates: a view released twice sits twice on the stack and can be
      // borrowed twice.
      free.Push(view);
    }

    public override string ToString() => $"{name}: {free.Count} free";
  }
}
