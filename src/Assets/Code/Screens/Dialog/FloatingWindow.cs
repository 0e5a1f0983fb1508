/*
 * Wraps a pooled dialog object as a sized, centred window. The constructor borrows a binding from
 * the pool and sizes it, create fills it with text, and Dispose hands that same binding back to
 * the pool for reuse.
 */
using System;
using Assets.Code.Utils;
using DG.Tweening;
using UnityEngine;

namespace Assets.Code.Screens.Dialog {
  public class FloatingWindow : IDisposable {
    public static readonly Vector2 DEFAULT_SIZE = new Vector2(600f, 350f);

    public GameObject gameObject => binding.gameObject;

    readonly GameObjectPool<DialogBinding> pool;
    protected readonly DialogBinding binding;

    protected FloatingWindow(GameObjectPool<DialogBinding> pool, Vector2 size) {
      // A zero vector, which is also the default of create's size parameter, selects DEFAULT_SIZE
      // (600 by 350).
      if (size == default(Vector2)) size = DEFAULT_SIZE;

      this.pool = pool;
      binding = pool.borrow();
      setSize(size);
    }

    public void setSize(Vector2 size) {
      var rt = gameObject.GetComponent<RectTransform>();
      rt.sizeDelta = size;
      // Resizing also re-centres the window by resetting its anchored position to zero.
      rt.anchoredPosition = Vector3.zero;
    }

    public static FloatingWindow create(
      string text, GameObjectPool<DialogBinding> pool,
      Vector2 size = new Vector2()
    ) {
      var fw = new FloatingWindow(pool, size);
      fw.binding.setupForFloatingWindow(text);
      return fw;
    }

    public void Dispose() {
      pool.release(binding);
    }
  }
}
