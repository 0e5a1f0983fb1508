// Stands in for DOTween's control, settings and shortcut extensions (Transform, and Image from the UI module).
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening {
  public static class TweenExtensions {
    public static T Play<T>(this T t) where T : Tween {
      if (!t.killed) t.playing = true;
      return t;
    }

    public static T Pause<T>(this T t) where T : Tween {
      t.playing = false;
      return t;
    }

    /// <summary>
    /// includeDelay is ignored here because these tweens have no delay; DOTween's Restart uses it
    /// to decide whether the delay is played again.
    /// </summary>
    public static void Restart(this Tween t, bool includeDelay = true) {
      if (t.killed) return;
      t.rewind();
      t.playing = true;
    }
  }

  public static class TweenSettingsExtensions {
    public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween {
      t.autoKill = autoKillOnCompletion;
      return t;
    }

    public static T SetEase<T>(this T t, Ease ease) where T : Tween {
      t.ease = ease;
      return t;
    }

    public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween {
      t.independentUpdate = isIndependentUpdate;
      return t;
    }

    public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween {
      t.onComplete = action;
      return t;
    }

    // The target jumps to the given value at once and tweens back to where it was.
    public static T From<T>(this T t) where T : Tweener {
      t.from();
      return t;
    }

    public static Sequence Append(this Sequence s, Tween t) { return s.insert(s.duration, t, null); }
    public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { return s.insert(s.duration, null, callback); }
    public static Sequence Insert(this Sequence s, float atPosition, Tween t) { return s.insert(atPosition, t, null); }
    public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback) { return s.insert(atPosition, null, callback); }
  }

  public static class ShortcutExtensions {
    static Tweener vector(Transform target, System.Func<Vector3> get, System.Action<Vector3> set, Vector3 end, float duration) {
      return DOTween.add(new Core<Vector3>(target, get, set, (a, b, k) => a + (b - a) * k, end, duration));
    }

    public static Tweener DOScale(this Transform target, float endValue, float duration) { return target.DOScale(Vector3.one * endValue, duration); }
    public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) {
      return vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);
    }

    public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) {
      return vector(target, () => target.position, v => target.position = v, endValue, duration);
    }

    public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) {
      return vector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
    }

    public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) {
      return DOTween.add(new Core<float>(target, () => target.localPosition.y,
        y => target.localPosition = new Vector3(target.localPosition.x, y, target.localPosition.z),
        (a, b, k) => a + (b - a) * k, endValue, duration));
    }

    // Tweens the whole colour but writes only its alpha.
    public static Tweener DOFade(this Image target, float endValue, float duration) {
      return DOTween.add(new Core<Color>(target, () => target.color,
        c => target.color = new Color(target.color.r, target.color.g, target.color.b, c.a),
        Color.Lerp, new Color(0, 0, 0, endValue), duration));
    }
  }
}
