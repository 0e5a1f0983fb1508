/*
 * Immutable tuples of two to four fields; the ua extensions spread a three-field tuple over an
 * action and a four-field tuple over a function and return its result.
 */
namespace com.beltelor.LORVARELLib.Functional {
  public struct Tpl<A, B> {
    public readonly A _1;
    public readonly B _2;
    public Tpl(A _1, B _2) { this._1 = _1; this._2 = _2; }
    /// <summary>
    /// No spaces follow the commas: a Tpl of 1 and "x" prints as (1,x).
    /// </summary>
    public override string ToString() { return $"({_1},{_2})"; }
  }

  public struct Tpl<A, B, C> {
    public readonly A _1;
    public readonly B _2;
    public readonly C _3;
    public Tpl(A _1, B _2, C _3) { this._1 = _1; this._2 = _2; this._3 = _3; }
    public override string ToString() { return $"({_1},{_2},{_3})"; }
  }

  public struct Tpl<A, B, C, D> {
    public readonly A _1;
    public readonly B _2;
    public readonly C _3;
    public readonly D _4;
    public Tpl(A _1, B _2, C _3, D _4) { this._1 = _1; this._2 = _2; this._3 = _3; this._4 = _4; }
    public override string ToString() { return $"({_1},{_2},{_3},{_4})"; }
  }

  public static class TplExts {
    public static void ua<A, B, C>(this Tpl<A, B, C> t, Act<A, B, C> f) { f(t._1, t._2, t._3); }
    public static R ua<A, B, C, D, R>(this Tpl<A, B, C, D> t, Fn<A, B, C, D, R> f) {
      return f(t._1, t._2, t._3, t._4);
    }
  }
}
