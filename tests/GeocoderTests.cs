/*
 * Integration tests for the geocoder and the config fetcher, run against a local HTTP server that
 * python3's http.server starts over the stubs/services directory. ServiceTest owns that server
 * process and a temporary directory holding preferences and persistent data; each test gets fresh
 * ones, and Dispose kills the server and deletes the directory. LORVARELSettings.geocodingUrls is
 * shared, so GeocoderTests copies it before writing its own endpoints and writes the copy back in
 * finally.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELGame.Services;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using Xunit;

/// <summary>
/// The stand-in service's files (stubs/services) served on a free loopback port, as the README's
/// command serves them; a fresh engine, preferences and persistent data path.
/// </summary>
public abstract class ServiceTest : IDisposable {
  protected static readonly string services = locally(() => {
    var dir = AppContext.BaseDirectory;
    while (!Directory.Exists(Path.Combine(dir, "stubs", "services"))) dir = Path.GetDirectoryName(dir);
    return Path.Combine(dir, "stubs", "services");
  });
  /// <summary>
  /// Created once per test instance, so each test has its own prefs file and persistent data path;
  /// Dispose removes the directory.
  /// </summary>
  protected readonly string dir = Directory.CreateTempSubdirectory("cfg-test").FullName;
  protected readonly string service;
  Process server;

  static A locally<A>(Func<A> f) { return f(); }

  protected ServiceTest() {
    // The engine is reset first, then preferences and the persistent data path are pointed at this
    // test's directory.
    Engine.reset();
    PlayerPrefs.file = Path.Combine(dir, "prefs.json");
    Application.persistentDataPath = dir;
    // The port was free when freePort closed its listener, but it is not reserved for the server.
    var port = freePort();
    server = Process.Start(new ProcessStartInfo("python3", $"-m http.server --bind 127.0.0.1 {port} --directory {services}") {
      RedirectStandardError = true, RedirectStandardOutput = true
    });
    service = $"http://127.0.0.1:{port}";
    // Polls up to 100 times, 50 ms apart (about 5 seconds), until the server accepts a TCP
    // connection; otherwise the assertion fails the test.
    for (var tries = 0; !accepts(port); tries++) {
      Assert.True(tries < 100, "the service did not start");
      System.Threading.Thread.Sleep(50);
    }
  }

  /// <summary>
  /// Binding to port 0 lets the OS pick an unused port. The listener is stopped again, so the port
  /// ends up either taken by the server or left closed to produce a refused connection.
  /// </summary>
  protected static int freePort() {
    var l = new TcpListener(IPAddress.Loopback, 0);
    l.Start();
    var port = ((IPEndPoint) l.LocalEndpoint).Port;
    l.Stop();
    return port;
  }

  static bool accepts(int port) {
    // A successful connect means the server is listening; a SocketException means it is not yet.
    try { using (new TcpClient("127.0.0.1", port)) return true; }
    catch (SocketException) { return false; }
  }

  protected void stopService() {
    server.Kill();
    server.WaitForExit();
    // Cleared so Dispose does not kill the process a second time after a test stopped it.
    server = null;
  }

  /// <summary>
  /// Runs the frame loop for up to 15 seconds until the future completes, then returns its value; a
  /// timeout fails the assertion.
  /// </summary>
  protected static A await<A>(Future<A> f) {
    Assert.True(Engine.runUntil(() => f.isCompleted, 15), "future did not complete");
    return f.value.get;
  }

  public void Dispose() {
    if (server != null) stopService();
    Directory.Delete(dir, true);
  }
}

[Collection("Engine")]
public class GeocoderTests : ServiceTest {
  /// <summary>
  /// Copies into the existing array from index 0, so the array keeps its length and any slot past
  /// the given urls keeps its old value.
  /// </summary>
  void endpoints(params string[] urls) { urls.CopyTo(LORVARELSettings.geocodingUrls, 0); }

  [Fact]
  public void theFirstAnsweringEndpointWinsIsCachedAndGoesWithTheConfigRequest() {
    var settings = LORVARELSettings.geocodingUrls.ToArray();
    try {
      // The first endpoint is a closed port, so only the two served endpoints can answer.
      endpoints($"http://127.0.0.1:{freePort()}/csv", service + "/geo/2/csv", service + "/geo/3/csv");
      var found = await(LORVARELGeocoder.fetch(5)).rightValue.get;
      Assert.Contains(found.url, new[] {service + "/geo/2/csv", service + "/geo/3/csv"});

      // Writing the found result into the cache and reading it back gives a result whose source is
      // Cache.
      LORVARELGeocoder.cache.value = found.value.toGeocodeResult.some();
      var cached = LORVARELGeocoder.cache.read.get;
      Assert.Equal((GeocodeResult.Source.Cache, "LT", "01100"), (cached.source, cached.countryCode, cached.zipCode.value.get));

      // The cached geocode is passed to the config fetch, whose fetch URL query then carries its
      // country and zip.
      var cfgSrc = await(LORVARELConfigFetcher.fetchLORVARELGameCfg(5, new[] {service + "/config"}, cached.some())).rightValue.get;
      Assert.Equal("?country=LT&zip=01100", cfgSrc.urls.fetchUrl.Query);
      Assert.Equal(service + "/config/tlpgame-27.json", cfgSrc.urls.reportUrl.AbsoluteUri);
    }
    finally { endpoints(settings); }
  }

  [Fact]
  public void whenEveryEndpointFailsEachErrorIsGivenWithItsUrl() {
    var settings = LORVARELSettings.geocodingUrls.ToArray();
    // Started but never accepted or read, so a connection can form yet no HTTP answer ever comes;
    // with a 1 second limit, this endpoint gives GeocodingExpired.
    var silent = new TcpListener(IPAddress.Loopback, 0);
    silent.Start();
    try {
      var refused = $"http://127.0.0.1:{freePort()}/csv";
      var noAnswer = $"http://127.0.0.1:{((IPEndPoint) silent.LocalEndpoint).Port}/csv";
      // A refused port, a served file that is not a geocoding answer, and a silent port give one
      // error each.
      endpoints(refused, service + "/config/fkrs-2.json", noAnswer);
      var errors = await(LORVARELGeocoder.fetch(1)).leftValue.get.errors;
      // Errors are listed in endpoint order, each paired with its URL.
      Assert.Equal(new[] {refused, service + "/config/fkrs-2.json", noAnswer}, errors.Select(e => e.url));
      Assert.IsType<GeocodingWWWError>(errors[0].value);
      Assert.IsType<GeocodingBadAnswer>(errors[1].value);
      Assert.IsType<GeocodingExpired>(errors[2].value);
    }
    finally {
      silent.Stop();
      endpoints(settings);
    }
  }
}
