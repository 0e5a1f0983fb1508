namespace com.beltelor.LORVARELLib.Data {
  /// <summary>A range of floats from `from` to `to`.</summary>
  public struct FRange {
    public readonly float from, to;

    public FRange(float from, float to) {
      this.from = from;
      this.to = to;
    }

    public override string ToString() { return $"FRange({from}..{to})"; }
  }
}
