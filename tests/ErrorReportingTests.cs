using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using com.beltelor.LORVARELLib.Logger.Reporting;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ErrorReportingTests {
  class Throws : MonoBehaviour {
    internal string message;
    void Update() {
      Destroy(this);
      throw new InvalidOperationException(message);
    }
  }

  static string receive(HttpListener listener, int timeoutMs) {
    var ctx = listener.GetContextAsync();
    if (!ctx.Wait(timeoutMs)) return null;
    var req = ctx.Result.Request;
    string body;
    using (var reader = new StreamReader(req.InputStream)) body = reader.ReadToEnd();
    ctx.Result.Response.Close();
    return $"{req.HttpMethod} {req.Url.AbsolutePath}\n{req.Headers["X-Sentry-Auth"]}\n{body}";
  }

  // With a DSN, an exception thrown in a component's Update is posted to its store URL with its keys, once.
  [Fact]
  public void anExceptionThrownInUpdateIsPostedToTheDsn() {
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
      Engine.reset();
      var boom = "boom " + Guid.NewGuid();
      new GameObject("Throws").AddComponent<Throws>().message = boom;
      Engine.runFor(.2f);

      // Other tests' errors may arrive too; only this test's are checked.
      var got = new List<string>();
      for (var r = receive(listener, 5000); r != null; r = receive(listener, got.Count == 0 ? 5000 : 300))
        if (r.Contains(boom)) got.Add(r);
      var report = Assert.Single(got);
      Assert.StartsWith("POST /api/42/store/\n", report);
      Assert.Contains("sentry_key=pub", report);
      Assert.Contains("sentry_secret=sec", report);
      Assert.Contains("\"segment\":\"7\"", report);
      Assert.Contains($"InvalidOperationException: {boom}", report);
      Assert.Contains("Throws.Update()", report);
    }
    finally {
      listener.Close();
      Engine.reset();
    }
  }
}
