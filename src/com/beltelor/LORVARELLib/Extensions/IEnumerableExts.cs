/*
 * Collection helpers built on Option: lookups by key or index that give None instead of throwing,
 * mapping with filtering, finding, weighted random choice, and text forms of sequences.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Extensions {
  public static class IEnumerableExts {
    /// <summary>
    /// One shared generator for all weighted picks.
    /// </summary>
    static readonly Random rng = new Random();

    public static IEnumerable<A> Yield<A>(this A a) { yield return a; }

    public static void each<A>(this IEnumerable<A> e, Act<A> f) { foreach (var a in e) f(a); }

    /// <summary>
    /// "[a, b]" with nested collections expanded; strings are quoted and, when limitStrings,
    /// cut to 100 characters.
    /// </summary>
    public static string asString(this IEnumerable enumerable, bool limitStrings = true) {
      var sb = new StringBuilder("[");
      var first = true;
      foreach (var item in enumerable) {
        if (!first) sb.Append(", ");
        first = false;
        var s = item as string;
        // Strings are quoted and not walked as sequences; other enumerables are expanded, so a
        // list holding "x" and [1, 2] prints ["x", [1, 2]].
        if (s != null) sb.Append('"').Append(limitStrings ? s.trimTo(100) : s).Append('"');
        else if (item is IEnumerable) sb.Append(((IEnumerable) item).asString(limitStrings));
        else sb.Append(item == null ? "null" : item.ToString());
      }
      return sb.Append(']').ToString();
    }

    public static string mkString<A>(this IEnumerable<A> e, string separator, string start = "", string end = "") {
      return start + string.Join(separator, e) + end;
    }

    public static IEnumerable<B> collect<A, B>(this IEnumerable<A> e, Fn<A, Option<B>> f) {
      // Keeps the values f returns and drops the Nones, lazily.
      foreach (var a in e) foreach (var b in f(a)) yield return b;
    }

    public static Option<B> collectFirst<A, B>(this IEnumerable<A> e, Fn<A, Option<B>> f) {
      // Stops at the first Some; an empty sequence gives None.
      foreach (var a in e) {
        var b = f(a);
        if (b.isSome) return b;
      }
      return Option<B>.None;
    }

    public static Option<A> find<A>(this IEnumerable<A> e, Fn<A, bool> p) {
      foreach (var a in e) if (p(a)) return new Option<A>(a);
      return Option<A>.None;
    }

    public static bool nonEmpty<A>(this ICollection<A> c) { return c.Count != 0; }

    public static IDictionary<K, V> toDict<A, K, V>(this IEnumerable<A> e, Fn<A, K> key, Fn<A, V> value) {
      return e.ToDictionary(a => key(a), a => value(a));
    }

    /// <summary>None when the list is empty or no element has a positive weight.</summary>
    public static Option<A> randomElementByWeight<A>(this IList<A> list, Fn<A, float> weight) {
      // Negative weights count as zero.
      var total = list.Sum(a => Math.Max(0f, weight(a)));
      if (total <= 0) return Option<A>.None;
      // Picks a point in [0, total) and walks the list: with weights 1 and 3 and point 2.5, 2.5
      // isn't below 1, then 1.5 is below 3, so the second wins.
      var point = rng.NextDouble() * total;
      foreach (var a in list) {
        var w = Math.Max(0f, weight(a));
        if (w > 0 && point < w) return new Option<A>(a);
        point -= w;
      }
      // Reached only if float rounding leaves the point past the last weight; the last
      // positive-weighted element is then chosen.
      return new Option<A>(list.Last(a => weight(a) > 0));
    }

    public static Option<V> get<K, V>(this IDictionary<K, V> dict, K key) {
      V v;
      return dict.TryGetValue(key, out v) ? new Option<V>(v) : Option<V>.None;
    }

    public static Option<A> get<A>(this IList<A> list, int index) {
      // An index out of range, negative included, gives None.
      return index >= 0 && index < list.Count ? new Option<A>(list[index]) : Option<A>.None;
    }

    public static V getOrUpdate<K, V>(this IDictionary<K, V> dict, K key, Fn<V> create) {
      V v;
      // create runs only when the key is missing, and its value is stored before being returned.
      if (!dict.TryGetValue(key, out v)) {
        v = create();
        dict.Add(key, v);
      }
      return v;
    }

    public static B[] map<A, B>(this A[] arr, Fn<A, B> f) {
      var res = new B[arr.Length];
      for (var idx = 0; idx < arr.Length; idx++) res[idx] = f(arr[idx]);
      return res;
    }
  }
}
