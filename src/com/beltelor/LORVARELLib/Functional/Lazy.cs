namespace com.beltelor.LORVARELLib.Functional {
  /// <summary>A value computed on first access and kept.</summary>
  public class Lazy<A> {
    Fn<A> initializer;
    A value;

    public Lazy(Fn<A> initializer) { this.initializer = initializer; }

    public A get {
      get {
        if (initializer != null) {
          value = initializer();
          initializer = null;
        }
        return value;
      }
    }
  }
}
