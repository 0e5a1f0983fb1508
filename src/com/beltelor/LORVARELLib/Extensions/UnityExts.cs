using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace com.beltelor.LORVARELLib.Extensions {
  public static class UnityExts {
    public static A EnsureComponent<A>(this GameObject go) where A : Component {
      var c = go.GetComponent<A>();
      return c ? c : go.AddComponent<A>();
    }

    /// <summary>Instantiates, then places the copy under `parent` (keeping its local transform) and at the given world pose.</summary>
    public static A clone<A>(
      this A original, Vector3? position = null, Quaternion? rotation = null, Transform parent = null
    ) where A : Object {
      var copy = Object.Instantiate(original);
      var t = (copy as GameObject)?.transform ?? (copy as Component)?.transform;
      if (t) {
        if (parent) t.SetParent(parent, false);
        if (position.HasValue) t.position = position.Value;
        if (rotation.HasValue) t.rotation = rotation.Value;
      }
      return copy;
    }

    public static IObservable<Unit> uiClick(this GameObject go) { return go.EnsureComponent<UIClickForwarder>().onClick; }
    public static IObservable<Unit> uiClick(this Component c) { return c.gameObject.uiClick(); }

    /// <summary>Stops at the first event after the owner is destroyed.</summary>
    public static ISubscription subscribeWhileAlive<A>(this IObservable<A> obs, MonoBehaviour owner, Act<A> onEvent) {
      return obs.subscribe((a, sub) => {
        if (owner) onEvent(a);
        else sub.unsubscribe();
      });
    }

    public static Color withAlpha(this Color c, float alpha) { return new Color(c.r, c.g, c.b, alpha); }
    public static Vector2 withY(this Vector2 v, float y) { return new Vector2(v.x, y); }

    /// <summary>Hue, saturation and value (each 0..1) in r, g and b; alpha is kept.</summary>
    public static Color RGBToHSV(this Color c) {
      var max = Mathf.Max(c.r, Mathf.Max(c.g, c.b));
      var delta = max - System.Math.Min(c.r, System.Math.Min(c.g, c.b));
      var h =
        delta == 0 ? 0 :
        max == c.r ? (c.g - c.b) / delta :
        max == c.g ? 2 + (c.b - c.r) / delta :
        4 + (c.r - c.g) / delta;
      h /= 6;
      return new Color(h < 0 ? h + 1 : h, max == 0 ? 0 : delta / max, max, c.a);
    }

    /// <summary>The inverse of RGBToHSV.</summary>
    public static Color HSVToRGB(this Color hsv) {
      float h = (hsv.r - Mathf.FloorToInt(hsv.r)) * 6, s = hsv.g, v = hsv.b;
      var sector = Mathf.FloorToInt(h);
      var f = h - sector;
      float p = v * (1 - s), q = v * (1 - s * f), t = v * (1 - s * (1 - f));
      switch (sector) {
        case 0: return new Color(v, t, p, hsv.a);
        case 1: return new Color(q, v, p, hsv.a);
        case 2: return new Color(p, v, t, hsv.a);
        case 3: return new Color(p, q, v, hsv.a);
        case 4: return new Color(t, p, v, hsv.a);
        default: return new Color(v, p, q, hsv.a);
      }
    }

    public static Color mult(this Color c, float r, float g, float b, float a) {
      return new Color(c.r * r, c.g * g, c.b * b, c.a * a);
    }

    /// <summary>Components of type A on every object of the scene, active or not.</summary>
    public static IEnumerable<A> findObjectsOfTypeAll<A>(this Scene scene) {
      return scene.GetRootGameObjects().SelectMany(go => go.GetComponentsInChildren<A>(true));
    }

    public static float nextFloat(this System.Random random, float from, float to) {
      return from + (float) random.NextDouble() * (to - from);
    }
  }
}
