/*
 * Wraps an analytics client in a decorator that rewrites each event, screen view and timing before
 * passing it on, and leaves item hits untouched. Two wrappers are built on it: one fills in a
 * default referrer, the other adds base custom dimensions. Since each wrapper is itself a client,
 * wrappers can be stacked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.GoogleAnalytics {
  public static class GAClient {
    /// <summary>A new version 4 UUID, as the Measurement Protocol wants for a client id.</summary>
    public static string randomClientId => Guid.NewGuid().ToString();

    /// <summary>Events that carry no referrer of their own get this one.</summary>
    public static IGAClient withDefaultReferrer(IGAClient client, GAReferrer referrer) {
      // Only events carry a referrer, so screen views and timings pass through as they are.
      return new Mapped(
        client,
        e => e.referrer.isSome ? e : new GAEvent(
          e.category, e.action, e.label, e.value, e.dimensions, e.metrics, referrer.some()
        ),
        v => v, t => t
      );
    }

    /// <summary>Hits get these dimensions too; a dimension of the hit wins over one at the same index.</summary>
    public static IGAClient withBaseDimensions(IGAClient client, IDictionary<IDimension, string> dimensions) {
      Fn<IDictionary<IDimension, string>, IDictionary<IDimension, string>> merge = own => {
        // The hit's own dimensions are copied, never changed in place. A null set starts empty, so
        // every merged hit ends up with a dictionary.
        var merged = own == null ? new Dictionary<IDimension, string>() : new Dictionary<IDimension, string>(own);
        // Matching is by index, not by key object. With own {1: "a"} and base {1: "b", 2: "c"},
        // the result is {1: "a", 2: "c"}.
        foreach (var kv in dimensions)
          if (!merged.Keys.Any(d => d.index == kv.Key.index)) merged.Add(kv.Key, kv.Value);
        return merged;
      };
      return new Mapped(
        client,
        e => new GAEvent(e.category, e.action, e.label, e.value, merge(e.dimensions), e.metrics, e.referrer),
        v => new GAAppView(v.screenName, merge(v.dimensions)),
        t => new GATiming(t.category, t.name, t.timeMs, t.label, merge(t.dimensions))
      );
    }

    class Mapped : IGAClient {
      readonly IGAClient client;
      readonly Fn<GAEvent, GAEvent> evt;
      readonly Fn<GAAppView, GAAppView> appView;
      readonly Fn<GATiming, GATiming> timing;

      public Mapped(
        IGAClient client, Fn<GAEvent, GAEvent> evt, Fn<GAAppView, GAAppView> appView,
        Fn<GATiming, GATiming> timing
      ) {
        this.client = client;
        this.evt = evt;
        this.appView = appView;
        this.timing = timing;
      }

      public void Event(GAEvent data) { client.Event(evt(data)); }
      public void AppView(GAAppView data) { client.AppView(appView(data)); }
      public void Item(GAItem data) { client.Item(data); }
      public void Timing(GATiming data) { client.Timing(timing(data)); }
    }
  }
}
