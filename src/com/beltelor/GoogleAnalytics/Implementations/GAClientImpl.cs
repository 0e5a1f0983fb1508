/*
 * Turns each hit into a list of form fields. hit builds the fields every hit shares, each hit
 * method appends its own, and send posts one copy per tracking id. A null value never becomes a
 * field, since add skips it.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using com.beltelor.LORVARELLib.Logger;

namespace com.beltelor.GoogleAnalytics.Implementations {
  /// <summary>
  /// Posts each hit as a Measurement Protocol request to the collect URL, once per tracking id.
  /// Sending does not block the caller; a failed send is only logged.
  /// </summary>
  public class GAClientImpl : IGAClient {
    /// <summary>
    /// Static, so every instance shares one HttpClient and its connections.
    /// </summary>
    static readonly HttpClient http = new HttpClient();

    readonly string[] trackingIds;
    readonly string clientId, appName, appVersion, collectUrl;

    public GAClientImpl(string[] trackingIds, string clientId, string appName, string appVersion, string collectUrl) {
      this.trackingIds = trackingIds;
      this.clientId = clientId;
      this.appName = appName;
      this.appVersion = appVersion;
      this.collectUrl = collectUrl;
    }

    public void Event(GAEvent data) {
      var p = hit("event", data.dimensions);
      add(p, "ec", data.category);
      add(p, "ea", data.action);
      add(p, "el", data.label);
      if (data.value.HasValue) add(p, "ev", data.value.Value.ToString(CultureInfo.InvariantCulture));
      // Metric values use invariant culture, so 1.5 is sent as "1.5" on any device locale. Each
      // key's index names the field, so index 3 gives cm3.
      if (data.metrics != null)
        foreach (var kv in data.metrics) add(p, "cm" + kv.Key.index, kv.Value.ToString(CultureInfo.InvariantCulture));
      // An event with a referrer appends its campaign parameters as they are.
      foreach (var referrer in data.referrer)
        foreach (var kv in referrer.parameters) add(p, kv.Key, kv.Value);
      send(p);
    }

    public void AppView(GAAppView data) {
      var p = hit("screenview", data.dimensions);
      add(p, "cd", data.screenName);
      send(p);
    }

    /// <summary>
    /// An item carries no data, so only the shared fields with t=item are sent.
    /// </summary>
    public void Item(GAItem data) { send(hit("item", null)); }

    public void Timing(GATiming data) {
      var p = hit("timing", data.dimensions);
      add(p, "utc", data.category);
      add(p, "utv", data.name);
      add(p, "utt", data.timeMs.ToString(CultureInfo.InvariantCulture));
      add(p, "utl", data.label);
      send(p);
    }

    List<KeyValuePair<string, string>> hit(string type, IDictionary<IDimension, string> dimensions) {
      var p = new List<KeyValuePair<string, string>>();
      add(p, "v", "1");
      add(p, "cid", clientId);
      add(p, "an", appName);
      add(p, "av", appVersion);
      add(p, "t", type);
      // A dimension at index 2 becomes the field cd2.
      if (dimensions != null) foreach (var kv in dimensions) add(p, "cd" + kv.Key.index, kv.Value);
      return p;
    }

    static void add(List<KeyValuePair<string, string>> p, string key, string value) {
      if (value != null) p.Add(new KeyValuePair<string, string>(key, value));
    }

    void send(List<KeyValuePair<string, string>> hit) {
      foreach (var tid in trackingIds) {
        // Copies the shared list so each request carries only its own tid. With two ids there are
        // two posts, and with none nothing is sent.
        var p = new List<KeyValuePair<string, string>>(hit);
        add(p, "tid", tid);
        // The post is not awaited. Its continuation logs a failed request or a non-success status
        // and disposes the response. Nothing is retried.
        http.PostAsync(collectUrl, new FormUrlEncodedContent(p)).ContinueWith(t => {
          if (t.IsFaulted) Log.warn($"GA hit to {collectUrl} failed: {t.Exception.InnerException.Message}");
          else using (t.Result) if (!t.Result.IsSuccessStatusCode) Log.warn($"GA hit to {collectUrl}: {(int) t.Result.StatusCode}");
        });
      }
    }
  }
}
