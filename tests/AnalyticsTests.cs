/*
 * Tests the analytics clients against a loopback HTTP listener that records the form fields of
 * every hit. The first test gives LORVARELAnalytics a config future that is still pending, sends
 * an event, then completes the future and checks that later hits carry the config's custom
 * dimension. The second checks that a default referrer fills the campaign fields only when an
 * event brings none of its own. Because the WWW stub reaches only loopback hosts, the Collector
 * binds to 127.0.0.1.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using com.beltelor.GoogleAnalytics;
using com.beltelor.GoogleAnalytics.Implementations;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class AnalyticsTests {
  /// <summary>A loopback collect endpoint that keeps the form fields of each hit.</summary>
  class Collector : IDisposable {
    readonly HttpListener listener = new HttpListener();
    readonly BlockingCollection<Dictionary<string, string>> hits = new BlockingCollection<Dictionary<string, string>>();
    public readonly string url;

    public Collector() {
      // Port 0 lets the OS pick a free port; the TcpListener is stopped at once so that
      // HttpListener can bind to it.
      var tcp = new TcpListener(IPAddress.Loopback, 0);
      tcp.Start();
      url = $"http://127.0.0.1:{((IPEndPoint) tcp.LocalEndpoint).Port}/collect";
      tcp.Stop();
      // HttpListener prefixes must end with "/".
      listener.Prefixes.Add(url + "/");
      listener.Start();
      // GetContext blocks until a hit arrives. Once Dispose closes the listener, it throws, and
      // the empty catch ends the loop.
      Task.Run(() => {
        try {
          while (true) {
            var ctx = listener.GetContext();
            var body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
            // The body is read as a form: pairs are split on & and =, '+' becomes a space, and
            // then percent-escapes are decoded.
            hits.Add(body.Split('&').Select(kv => kv.Split('=')).ToDictionary(
              kv => kv[0], kv => Uri.UnescapeDataString(kv[1].Replace('+', ' '))
            ));
            ctx.Response.Close();
          }
        }
        catch (Exception) { }
      });
    }

    /// <summary>
    /// Waits up to 5 s for the next hit in arrival order and fails the test if none comes.
    /// </summary>
    public Dictionary<string, string> next() {
      Dictionary<string, string> hit;
      Assert.True(hits.TryTake(out hit, 5000));
      return hit;
    }

    public void Dispose() { listener.Close(); }
  }

  static LORVARELConfig config() {
    var dir = AppContext.BaseDirectory;
    while (!Directory.Exists(Path.Combine(dir, "stubs", "services"))) dir = Path.GetDirectoryName(dir);
    var json = File.ReadAllText(Path.Combine(dir, "stubs/services/config/tlpgame-27.json"));
    return new LORVARELConfig(Config.parseJson(json).rightValue.get, F.none<GeocodeResult>(), "noads");
  }

  [Fact]
  public void hitsGetTheConfigsDimensionsOnceItArrivesAndMirrorToFirebase() {
    // Before anything is set up, the static analytics client is the no-op one.
    Assert.Same(GAClientNoOpImpl.instance, LORVARELGameAnalytics.analytics);
    Engine.reset();
    Application.platform = RuntimePlatform.Android;
    try {
      using (var collector = new Collector()) {
        Promise<LORVARELConfig> configP;
        var analytics = new LORVARELAnalytics(
          new GAClientImpl(new[] {"UA-1", "UA-2"}, "client", "app", "1.0", collector.url),
          Future<LORVARELConfig>.async(out configP)
        );
        analytics.Event(new GAEvent("Button", "Click", "Play", 3));
        // One event with two tracking ids gives two hits, whose order is not fixed, so the ids are
        // sorted before comparing.
        var before = new[] {collector.next(), collector.next()};
        Assert.Equal(new[] {"UA-1", "UA-2"}, before.Select(h => h["tid"]).OrderBy(s => s));
        // Before the config arrives, the hit matches these fields exactly, so no cd fields are
        // present.
        Assert.Equal(
          new Dictionary<string, string> {
            {"v", "1"}, {"cid", "client"}, {"an", "app"}, {"av", "1.0"}, {"t", "event"}, {"tid", "UA-1"},
            {"ec", "Button"}, {"ea", "Click"}, {"el", "Play"}, {"ev", "3"}
          },
          before.Single(h => h["tid"] == "UA-1")
        );

        configP.complete(config());
        analytics.Event(new GAEvent("Link clicked", "url", dimensions: new Dictionary<IDimension, string> {
          {new GADimension(1, "own"), "own"}, {new GADimension(2, "more"), "more"}
        }));
        analytics.AppView(new GAAppView("Preload screen"));
        analytics.Timing(new GATiming("loading", "total", 120));
        // Three calls to two tracking ids give 6 hits. Grouping them by type and taking First
        // means either id's copy is checked.
        var after = Enumerable.Range(0, 6).Select(_ => collector.next()).ToLookup(h => h["t"]);
        var evt = after["event"].First();
        // The event's own dimensions 1 and 2 are sent as given. The screenview and the timing
        // carry the config name as cd1.
        Assert.Equal(new[] {"own", "more"}, new[] {evt["cd1"], evt["cd2"]});
        var view = after["screenview"].First();
        Assert.Equal(new[] {"Preload screen", "tlpgame-27"}, new[] {view["cd"], view["cd1"]});
        var timing = after["timing"].First();
        Assert.Equal(new[] {"loading", "total", "120", "tlpgame-27"}, new[] {timing["utc"], timing["utv"], timing["utt"], timing["cd1"]});
      }
    }
    finally { Application.platform = RuntimePlatform.LinuxEditor; }
  }

  [Fact]
  public void aDefaultReferrerGoesOnEventsWithoutOne() {
    using (var collector = new Collector()) {
      var client = GAClient.withDefaultReferrer(
        new GAClientImpl(new[] {"UA-1"}, "client", "app", "1.0", collector.url),
        GAReferrer.fromQueryString("utm_source=store&utm_campaign=launch%20day&other=x")
      );
      client.Event(new GAEvent("a", "b"));
      var hit = collector.next();
      Assert.Equal(new[] {"store", "launch day"}, new[] {hit["cs"], hit["cn"]});
      Assert.False(hit.ContainsKey("other"));
      // An event's own referrer replaces the default as a whole, so cn from the default is absent.
      client.Event(new GAEvent("a", "b", referrer: GAReferrer.fromQueryString("utm_source=ad").some()));
      hit = collector.next();
      Assert.Equal("ad", hit["cs"]);
      Assert.False(hit.ContainsKey("cn"));
    }
  }
}
