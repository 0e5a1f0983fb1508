using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Logger.Reporting;
using Xunit;

public class ErrorReportingTests {
  static string receive(HttpListener listener, int timeoutMs) {
    var ctx = listener.GetContextAsync();
    if (!ctx.Wait(timeoutMs)) return null;
    var req = ctx.Result.Request;
    string body;
    using (var reader = new StreamReader(req.InputStream)) body = reader.ReadToEnd();
    ctx.Result.Response.Close();
    return $"{req.HttpMethod} {req.Url.AbsolutePath}\n{req.Headers["X-Sentry-Auth"]}\n{body}";
  }

  // S6: with a DSN, logged errors are posted to its store URL with its keys, each unique error once.
  [Fact]
  public void loggedErrorsArePostedToTheDsnOnce() {
    var probe = new TcpListener(IPAddress.Loopback, 0);
    probe.Start();
    var port = ((IPEndPoint) probe.LocalEndpoint).Port;
    probe.Stop();
    var listener = new HttpListener();
    listener.Prefixes.Add($"http://127.0.0.1:{port}/");
    listener.Start();
    try {
      // The DSN as the settings would hold it (http://pub:sec@host/42).
      var dsn = new SentryAPI.DSN(new Uri($"http://127.0.0.1:{port}/api/42/store/"), new SentryAPI.ApiKeys("pub", "sec"));
      ErrorReporter.registerToUnity(SentryAPI.createSendOnError(
        "tests", dsn.reportingUrl, dsn.keys, new ErrorReporter.AppInfo("app", "1.0"),
        new SentryAPI.ExtraData(add => add("segment", "7"), null), onlySendUniqueErrors: true
      ));
      var first = "boom " + Guid.NewGuid();
      var second = "bang " + Guid.NewGuid();
      for (var i = 0; i < 2; i++) Log.error(first);
      Log.error(second, new InvalidOperationException("inner"));

      // Other tests' errors may arrive too; only this test's two are checked.
      var got = new List<string>();
      for (var r = receive(listener, 5000); r != null; r = receive(listener, got.Count < 2 ? 5000 : 300))
        if (r.Contains(first) || r.Contains(second)) got.Add(r);
      Assert.All(got, r => {
        Assert.StartsWith("POST /api/42/store/\n", r);
        Assert.Contains("sentry_key=pub", r);
        Assert.Contains("sentry_secret=sec", r);
        Assert.Contains("\"segment\":\"7\"", r);
      });
      Assert.Single(got, r => r.Contains(first));
      Assert.Single(got, r => r.Contains(second) && r.Contains("inner"));
    }
    finally { listener.Close(); }
  }
}
