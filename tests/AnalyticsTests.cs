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
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Android.Bindings.Firebase.Analytics;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Logger;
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
      var tcp = new TcpListener(IPAddress.Loopback, 0);
      tcp.Start();
      url = $"http://127.0.0.1:{((IPEndPoint) tcp.LocalEndpoint).Port}/collect";
      tcp.Stop();
      listener.Prefixes.Add(url + "/");
      listener.Start();
      Task.Run(() => {
        try {
          while (true) {
            var ctx = listener.GetContext();
            var body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
            hits.Add(body.Split('&').Select(kv => kv.Split('=')).ToDictionary(
              kv => kv[0], kv => Uri.UnescapeDataString(kv[1].Replace('+', ' '))
            ));
            ctx.Response.Close();
          }
        }
        catch (Exception) { }
      });
    }

    public Dictionary<string, string> next() {
      Dictionary<string, string> hit;
      Assert.True(hits.TryTake(out hit, 5000));
      return hit;
    }

    public void Dispose() { listener.Close(); }
  }

  [Fact]
  public void hitsReachTheCollectUrlWithTheBaseDimensionsAndMirrorToFirebase() {
    Engine.reset();
    Application.platform = RuntimePlatform.Android;
    try {
      using (var collector = new Collector()) {
        var client = GAClient.withBaseDimensions(
          new MultiGAClient(
            GAClient.withDefaultReferrer(
              new GAClientImpl(new[] {"UA-1", "UA-2"}, "client", "app", "1.0", collector.url),
              GAReferrer.fromQueryString("utm_source=store&utm_campaign=launch%20day&other=x")
            ),
            new FirebaseGAClientAdapter(FirebaseUserId.create("client").rightValue.get, 5.minutes(), Log.defaultLogger)
          ),
          new Dictionary<IDimension, string> {{new GADimension(1, "base"), "base"}, {new GADimension(2, "b"), "b"}}
        );
        client.Event(new GAEvent(
          "Button", "Click", "Play", 3, new Dictionary<IDimension, string> {{new GADimension(2, "own"), "own"}}
        ));
        client.AppView(new GAAppView("Preload screen"));
        client.Timing(new GATiming("loading", "total", 120));

        var hits = Enumerable.Range(0, 6).Select(_ => collector.next()).ToLookup(h => h["t"]);
        var evt = hits["event"].ToArray();
        Assert.Equal(new[] {"UA-1", "UA-2"}, evt.Select(h => h["tid"]).OrderBy(s => s));
        Assert.Equal(
          new Dictionary<string, string> {
            {"v", "1"}, {"cid", "client"}, {"an", "app"}, {"av", "1.0"}, {"t", "event"}, {"tid", "UA-1"},
            {"ec", "Button"}, {"ea", "Click"}, {"el", "Play"}, {"ev", "3"}, {"cd1", "base"}, {"cd2", "own"},
            {"cs", "store"}, {"cn", "launch day"}
          },
          evt.Single(h => h["tid"] == "UA-1")
        );
        var view = hits["screenview"].First();
        Assert.Equal(new[] {"Preload screen", "base", "b"}, new[] {view["cd"], view["cd1"], view["cd2"]});
        Assert.False(view.ContainsKey("cs"));
        var timing = hits["timing"].First();
        Assert.Equal(new[] {"loading", "total", "120", "base"}, new[] {timing["utc"], timing["utv"], timing["utt"], timing["cd1"]});
      }
    }
    finally { Application.platform = RuntimePlatform.LinuxEditor; }
  }
}
