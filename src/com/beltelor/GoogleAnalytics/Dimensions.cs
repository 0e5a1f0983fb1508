namespace com.beltelor.GoogleAnalytics {
  /// <summary>The 1-based slot of a custom dimension or metric.</summary>
  public interface IIndexed { uint index { get; } }
  public interface IDimension : IIndexed {}
  public interface IMetric : IIndexed {}
}
