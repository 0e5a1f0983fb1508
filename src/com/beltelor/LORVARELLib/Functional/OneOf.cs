namespace com.beltelor.LORVARELLib.Functional {
  /// <summary>Exactly one of A, B or C.</summary>
  public struct OneOf<A, B, C> {
    readonly byte which;
    readonly A a;
    readonly B b;
    readonly C c;

    public OneOf(A a) { which = 0; this.a = a; b = default(B); c = default(C); }
    public OneOf(B b) { which = 1; a = default(A); this.b = b; c = default(C); }
    public OneOf(C c) { which = 2; a = default(A); b = default(B); this.c = c; }

    public R fold<R>(Fn<A, R> onA, Fn<B, R> onB, Fn<C, R> onC) {
      return which == 0 ? onA(a) : which == 1 ? onB(b) : onC(c);
    }

    public override string ToString() { return fold(x => $"A({x})", x => $"B({x})", x => $"C({x})"); }
  }
}
