using System.Collections.Generic;

namespace com.beltelor.LORVARELLib.Collection {
  /// <summary>An unordered list: removal swaps the last element into the hole, so it is O(1).</summary>
  public class RandomList<A> {
    readonly List<A> items = new List<A>();
    readonly Dictionary<A, int> indexes = new Dictionary<A, int>();

    public void Add(A a) {
      indexes.Add(a, items.Count);
      items.Add(a);
    }

    public bool Remove(A a) {
      int idx;
      if (!indexes.TryGetValue(a, out idx)) return false;
      var lastIdx = items.Count - 1;
      var last = items[lastIdx];
      items[idx] = last;
      indexes[last] = idx;
      items.RemoveAt(lastIdx);
      indexes.Remove(a);
      return true;
    }

    public List<A>.Enumerator GetEnumerator() { return items.GetEnumerator(); }
  }
}
