// Stands in for Unity's serializer: Instantiate's deep copy of an object tree and the loader's filling of empty fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
  internal static class Cloner {
    const BindingFlags FIELDS = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    internal static Object clone(Object original, Action<Transform> place = null) {
      var map = new Dictionary<Object, Object>();
      var go = original as GameObject ?? (original as Component)?.gameObject;
      if (go == null) {
        var copy = (Object) Activator.CreateInstance(original.GetType(), true);
        copyFields(original, copy, map, 0);
        copy.name = original.name + "(Clone)";
        return copy;
      }
      Engine.deferActivation(() => {
        var root = copyTree(go, null, map);
        root.name = go.name + "(Clone)";
        place?.Invoke(root.transform);
        Engine.refresh(root);
        foreach (var pair in map.ToArray())
          if (pair.Key is Component c && !(c is Transform)) copyFields(c, pair.Value, map, 0);
      });
      return map[original];
    }

    static GameObject copyTree(GameObject src, Transform parent, Dictionary<Object, Object> map) {
      var go = src.transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
      go.layer = src.layer;
      go.activeFlag = src.activeFlag;
      map[src] = go;
      map[src.transform] = go.transform;
      var (s, t) = (src.transform, go.transform);
      t.localPosition = s.localPosition;
      t.localRotation = s.localRotation;
      t.localScale = s.localScale;
      if (s is RectTransform rs) ((RectTransform) t).sizeDelta = rs.sizeDelta;
      if (parent != null) {
        t.parentT = parent;
        parent.children.Add(t);
        go.sceneData = parent.gameObject.sceneData;
      }
      foreach (var c in src.components.Where(c => !(c is Transform) && !c.destroyed)) {
        var copy = (Component) Activator.CreateInstance(c.GetType(), true);
        copy.gameObject = go;
        go.components.Add(copy);
        map[c] = copy;
      }
      foreach (var child in src.transform.children) copyTree(child.gameObject, t, map);
      return go;
    }

    // The fields Unity serializes: public or [SerializeField], not readonly or [NonSerialized], of a serializable type.
    static IEnumerable<FieldInfo> serialized(Type type) {
      for (var t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
        foreach (var f in t.GetFields(FIELDS))
          if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && serializable(f.FieldType))
            yield return f;
    }

    static bool serializable(Type t) {
      if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
      if (t.IsArray) return t.GetArrayRank() == 1 && serializable(t.GetElementType());
      if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return serializable(t.GetGenericArguments()[0]);
      return !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t)
        && t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
    }

    static bool plainClass(Type t) {
      return !t.IsValueType && !t.IsArray && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !typeof(IList).IsAssignableFrom(t);
    }

    static object create(Type t) {
      return t.GetConstructor(FIELDS & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
        ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
    }

    static void copyFields(object src, object dst, Dictionary<Object, Object> map, int depth) {
      foreach (var f in serialized(src.GetType())) f.SetValue(dst, copy(f.GetValue(src), map, depth + 1));
    }

    static object copy(object v, Dictionary<Object, Object> map, int depth) {
      if (v == null || depth > 10) return null;
      if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
      var t = v.GetType();
      if (t.IsPrimitive || t.IsEnum || v is string) return v;
      if (v is Array a) {
        var arr = Array.CreateInstance(t.GetElementType(), a.Length);
        for (var i = 0; i < a.Length; i++) arr.SetValue(copy(a.GetValue(i), map, depth + 1), i);
        return arr;
      }
      if (v is IList list) {
        var l = (IList) Activator.CreateInstance(t);
        foreach (var e in list) l.Add(copy(e, map, depth + 1));
        return l;
      }
      var result = t.IsValueType ? v : create(t);
      copyFields(v, result, map, depth);
      return result;
    }

    internal static void fill(GameObject root, int depth) {
      foreach (var c in root.GetComponentsInChildren<Component>(true))
        if (!(c is Transform)) fillFields(c, c.gameObject, depth);
    }

    static void fillFields(object o, GameObject owner, int depth) {
      foreach (var f in serialized(o.GetType())) {
        var v = f.GetValue(o);
        if (v == null) {
          var name = f.Name.StartsWith("<") ? f.Name.Substring(1, f.Name.IndexOf('>') - 1) : f.Name;
          f.SetValue(o, blank(f.FieldType, name, owner, depth));
        } else if (plainClass(f.FieldType) && depth < 5) fillFields(v, owner, depth + 1);
      }
    }

    static object blank(Type t, string name, GameObject owner, int depth) {
      if (t == typeof(string)) return "";
      if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
      if (t.IsAbstract || t.IsInterface || depth > 1) return null;
      // Unity leaves an unassigned GameObject or Component reference null. This stub instead
      // builds a child object named after the field, parents it under the owner and fills the new
      // component's own empty fields.
      if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)) {
        var rect = t == typeof(RectTransform) || t.Namespace == "UnityEngine.UI" || owner.transform is RectTransform;
        var go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        go.transform.SetParent(owner.transform, false);
        if (t == typeof(GameObject)) return go;
        if (typeof(Transform).IsAssignableFrom(t)) return go.transform;
        var c = go.AddComponent(t);
        fill(go, depth + 1);
        return c;
      }
      // Unity also leaves an unassigned asset reference null, whereas this stub creates a blank
      // instance named after the field.
      if (typeof(Object).IsAssignableFrom(t)) {
        var asset = (Object) Activator.CreateInstance(t, true);
        asset.name = name;
        return asset;
      }
      if (t.IsValueType) return null;
      var instance = create(t);
      fillFields(instance, owner, depth + 1);
      return instance;
    }
  }
}
