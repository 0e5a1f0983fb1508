/*
 * Defines the four hit kinds an analytics client accepts and the data each carries. The data
 * classes only store what they are given, and dictionaries are kept by reference. Every optional
 * field defaults to null, or to no referrer, and the sender leaves such fields out of the hit.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.GoogleAnalytics {
  public interface IGAClient {
    void Event(GAEvent data);
    void AppView(GAAppView data);
    void Item(GAItem data);
    void Timing(GATiming data);
  }

  /// <summary>
  /// Category and action have no defaults. Label, value, dimensions, metrics and referrer are
  /// optional.
  /// </summary>
  public class GAEvent {
    public readonly string category, action, label;
    /// <summary>
    /// Nullable so that an event without a value is told apart from one with value 0.
    /// </summary>
    public readonly int? value;
    public readonly IDictionary<IDimension, string> dimensions;
    public readonly IDictionary<IMetric, float> metrics;
    /// <summary>
    /// The default option means no referrer, which GAClient.withDefaultReferrer can then fill in.
    /// </summary>
    public readonly Option<GAReferrer> referrer;

    public GAEvent(
      string category, string action, string label = null, int? value = null,
      IDictionary<IDimension, string> dimensions = null, IDictionary<IMetric, float> metrics = null,
      Option<GAReferrer> referrer = default(Option<GAReferrer>)
    ) {
      this.category = category;
      this.action = action;
      this.label = label;
      this.value = value;
      this.dimensions = dimensions;
      this.metrics = metrics;
      this.referrer = referrer;
    }
  }

  public class GAAppView {
    public readonly string screenName;
    public readonly IDictionary<IDimension, string> dimensions;

    public GAAppView(string screenName, IDictionary<IDimension, string> dimensions = null) {
      this.screenName = screenName;
      this.dimensions = dimensions;
    }
  }

  public class GATiming {
    public readonly string category, name, label;
    /// <summary>
    /// Whole milliseconds.
    /// </summary>
    public readonly int timeMs;
    public readonly IDictionary<IDimension, string> dimensions;

    public GATiming(
      string category, string name, int timeMs, string label = null,
      IDictionary<IDimension, string> dimensions = null
    ) {
      this.category = category;
      this.name = name;
      this.timeMs = timeMs;
      this.label = label;
      this.dimensions = dimensions;
    }
  }

  /// <summary>An e-commerce item hit; the game sends none.</summary>
  public class GAItem {}
}
