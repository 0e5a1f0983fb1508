// Stands in for Unity's UnityEngine.Object: names, the destroyed state ("fake null"), Destroy and Instantiate.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine {
  public class Object {
    string _name = "";
    internal bool destroyed;

    public string name {
      get { return this is Component c && c.gameObject != null ? c.gameObject.name : _name; }
      set { if (this is Component c && c.gameObject != null) c.gameObject.name = value; else _name = value ?? ""; }
    }

    public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

    public static bool operator ==(Object a, Object b) {
      bool aNull = !a, bNull = !b;
      if (aNull || bNull) return aNull && bNull;
      return ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b) { return !(a == b); }

    public override bool Equals(object other) {
      if (other == null) return !this;
      return other is Object o && this == o;
    }

    public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

    public override string ToString() { return name + " (" + GetType().FullName + ")"; }

    public static void Destroy(Object obj) { if (obj) Engine.destroyLater(obj); }

    public static void DontDestroyOnLoad(Object target) {
      var go = target as GameObject ?? (target as Component)?.gameObject;
      // The root of the given object is moved with its whole hierarchy; Unity applies
      // DontDestroyOnLoad only to root objects or components on them, and otherwise logs a
      // warning.
      if (go) SceneManagement.SceneManager.moveToDontDestroy(go.transform.root.gameObject);
    }

    public static T Instantiate<T>(T original) where T : Object { return (T) Cloner.clone(original); }

    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
      return Cloner.clone(original, t => { t.position = position; t.rotation = rotation; });
    }

    public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

    public static T[] FindObjectsOfType<T>() where T : Object {
      var result = new List<T>();
      foreach (var go in Engine.liveObjects()) {
        if (go is T g) result.Add(g);
        foreach (var c in go.components)
          if (c is T t && !c.destroyed) result.Add(t);
      }
      return result.ToArray();
    }
  }
}
