/*
 * Turns three-way comparisons into .NET comparers and back: comparer wraps a CmpResult function as
 * an IComparer, and asCmpRes reads any int result as LT, EQ or GT.
 */
using System.Collections.Generic;

namespace com.beltelor.LORVARELLib {
  public enum CmpResult : sbyte { LT = -1, EQ = 0, GT = 1 }

  public static class Lambda {
    public static IComparer<A> comparer<A>(Fn<A, A, CmpResult> compare) { return new LambdaComparer<A>(compare); }

    class LambdaComparer<A> : IComparer<A> {
      readonly Fn<A, A, CmpResult> compare;
      public LambdaComparer(Fn<A, A, CmpResult> compare) { this.compare = compare; }
      /// <summary>
      /// The cast gives -1, 0 or 1, the enum's underlying values.
      /// </summary>
      public int Compare(A a1, A a2) { return (int) compare(a1, a2); }
    }
  }

  public static class CmpResultExts {
    /// <summary>Reads a Compare/CompareTo result: below 0 is LT, 0 is EQ, above 0 is GT.</summary>
    public static CmpResult asCmpRes(this int i) { return i < 0 ? CmpResult.LT : i > 0 ? CmpResult.GT : CmpResult.EQ; }
  }
}
