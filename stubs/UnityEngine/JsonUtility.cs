// Stands in for Unity's JsonUtility: FromJsonOverwrite fills an object's serialized fields from JSON.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine {
  public static class JsonUtility {
    const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    // Keys without a serialized field, and object references (left for the host), are skipped; enums take
    // their number or, here also, their name.
    public static void FromJsonOverwrite(string json, object objectToOverwrite) {
      using (var doc = JsonDocument.Parse(json)) fill(doc.RootElement, objectToOverwrite);
    }

    static object fill(JsonElement json, object target) {
      for (var t = target.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
        foreach (var f in t.GetFields(FIELDS | BindingFlags.DeclaredOnly)) {
          if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
          if (typeof(Object).IsAssignableFrom(f.FieldType) || !json.TryGetProperty(f.Name, out var value)) continue;
          f.SetValue(target, read(value, f.FieldType, f.GetValue(target)));
        }
      return target;
    }

    static object read(JsonElement json, Type t, object current) {
      if (t == typeof(string)) return json.GetString();
      if (t == typeof(bool)) return json.GetBoolean();
      if (t.IsEnum) return json.ValueKind == JsonValueKind.String ? Enum.Parse(t, json.GetString()) : Enum.ToObject(t, json.GetInt64());
      if (t.IsPrimitive) return Convert.ChangeType(json.GetDouble(), t);
      if (t.IsArray) {
        var arr = Array.CreateInstance(t.GetElementType(), json.GetArrayLength());
        var i = 0;
        foreach (var e in json.EnumerateArray()) arr.SetValue(read(e, t.GetElementType(), null), i++);
        return arr;
      }
      if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
        var list = (IList) Activator.CreateInstance(t);
        foreach (var e in json.EnumerateArray()) list.Add(read(e, t.GetGenericArguments()[0], null));
        return list;
      }
      // A nested class or struct field is filled whether or not its type has [Serializable];
      // Unity's JsonUtility leaves fields of a type without that attribute untouched.
      return fill(json, current ?? (t.GetConstructor(FIELDS, null, Type.EmptyTypes, null) != null
        ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t)));
    }
  }
}
