using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Collection {
  /// <summary>
  /// Emits its items round and round, each as many times in a row as its count:
  /// (A, 2), (B, 1) gives A, A, B, A, A, B, ...
  /// </summary>
  public class CarouselEmitter<A> {
    static readonly Random rng = new Random();

    public readonly ImmutableList<Tpl<A, int>> itemsWithCounts;
    readonly ImmutableList<A> sequence;

    public CarouselEmitter(IEnumerable<Tpl<A, int>> itemsWithCounts) {
      this.itemsWithCounts = itemsWithCounts.ToImmutableList();
      sequence = this.itemsWithCounts.SelectMany(t => Enumerable.Repeat(t._1, Math.Max(0, t._2))).ToImmutableList();
    }

    /// <summary>Starts at the given place of the round (taken modulo its length); empty if all counts are 0.</summary>
    public IEnumerator<A> GetEnumerator(int startIndex) {
      if (sequence.Count == 0) yield break;
      for (var idx = startIndex % sequence.Count; ; idx = (idx + 1) % sequence.Count)
        yield return sequence[idx];
    }

    public IEnumerator<A> GetRandomSkipEnumerator() {
      return GetEnumerator(sequence.Count == 0 ? 0 : rng.Next(sequence.Count));
    }
  }
}
