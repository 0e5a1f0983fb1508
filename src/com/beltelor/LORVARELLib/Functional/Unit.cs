namespace com.beltelor.LORVARELLib.Functional {
  /// <summary>The type with one value: "something happened" with no payload.</summary>
  public struct Unit {
    public override string ToString() { return "()"; }
  }
}
