/*
 * Parses a query string once into parameter pairs that an event can attach to its hit. The
 * constructor is private, so fromQueryString is the only way to build one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.beltelor.GoogleAnalytics {
  /// <summary>Campaign data, kept as the Measurement Protocol parameters it is sent as.</summary>
  public class GAReferrer {
    /// <summary>
    /// Maps each query key to the parameter it is sent as; gclid keeps its name.
    /// </summary>
    static readonly Dictionary<string, string> campaignKeys = new Dictionary<string, string> {
      {"utm_source", "cs"}, {"utm_medium", "cm"}, {"utm_campaign", "cn"},
      {"utm_term", "ck"}, {"utm_content", "cc"}, {"gclid", "gclid"}
    };

    public readonly IDictionary<string, string> parameters;

    GAReferrer(IDictionary<string, string> parameters) { this.parameters = parameters; }

    /// <summary>"utm_source=a&amp;utm_medium=b"; keys that are no campaign data are dropped.</summary>
    public static GAReferrer fromQueryString(string query) {
      var parameters = new Dictionary<string, string>();
      foreach (var pair in query.Split('&')) {
        // Splits at the first '=' only, so a value that contains '=' stays whole. A pair without
        // '=' is dropped.
        var kv = pair.Split(new[] {'='}, 2);
        string key;
        // '+' becomes a space before unescaping, so "a+b" gives "a b" while an encoded %2B stays a
        // plus. A repeated key keeps its last value.
        if (kv.Length == 2 && campaignKeys.TryGetValue(Uri.UnescapeDataString(kv[0]), out key))
          parameters[key] = Uri.UnescapeDataString(kv[1].Replace('+', ' '));
      }
      return new GAReferrer(parameters);
    }

    public override string ToString() {
      return "GAReferrer[" + string.Join(", ", parameters.Select(kv => kv.Key + "=" + kv.Value)) + "]";
    }
  }
}
