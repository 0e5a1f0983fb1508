/*
 * Holds an A, a B or both as two options; thiz wraps an A so that t<B>() names B later, and t()
 * makes B the same as A.
 */
namespace com.beltelor.LORVARELLib.Functional {
  /// <summary>This A, that B, or both.</summary>
  public struct These<A, B> {
    public readonly Option<A> thisValue;
    public readonly Option<B> thatValue;

    public These(A a) { thisValue = new Option<A>(a); thatValue = Option<B>.None; }
    public These(A a, B b) { thisValue = new Option<A>(a); thatValue = new Option<B>(b); }

    public override string ToString() { return $"These({thisValue}, {thatValue})"; }
  }

  public struct ThisBuilder<A> {
    readonly A value;
    public ThisBuilder(A value) { this.value = value; }
    public These<A, B> t<B>() { return new These<A, B>(value); }
  }

  public static class TheseBuilderExts {
    public static ThisBuilder<A> thiz<A>(this A a) { return new ThisBuilder<A>(a); }
    /// <summary>
    /// The explicit type argument picks the instance method t&lt;B&gt;, so this does not call
    /// itself.
    /// </summary>
    public static These<A, A> t<A>(this ThisBuilder<A> b) { return b.t<A>(); }
  }
}
