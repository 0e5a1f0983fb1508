/*
 * Keeps two dictionaries in step so each side can be looked up: Add writes both, while enumeration
 * and get use the forward one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Collection {
  /// <summary>A one-to-one map, looked up from either side.</summary>
  public class BiMap<A, B> : IEnumerable<KeyValuePair<A, B>> {
    readonly Dictionary<A, B> forward = new Dictionary<A, B>();
    readonly Dictionary<B, A> reverse = new Dictionary<B, A>();

    public void Add(A a, B b) {
      // Both sides are checked before either dictionary changes, so a duplicate on either side
      // throws and leaves the map as it was.
      if (forward.ContainsKey(a) || reverse.ContainsKey(b))
        throw new ArgumentException($"BiMap already holds {a} or {b}!");
      forward.Add(a, b);
      reverse.Add(b, a);
    }

    public B this[A a] => forward[a];
    public A this[B b] => reverse[b];

    public Option<B> get(A a) { return forward.get(a); }

    public IEnumerator<KeyValuePair<A, B>> GetEnumerator() { return forward.GetEnumerator(); }
    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
  }
}
