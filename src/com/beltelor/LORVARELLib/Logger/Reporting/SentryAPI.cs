/*
 * Builds a Sentry-style event dictionary through report and serializes it with MiniJSON; the
 * handler from createSendOnError posts it through send, and the one from createLogOnError writes
 * it to the info log, so both carry the same fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Text;
using com.beltelor.LORVARELLib.Formats.MiniJSON;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Logger.Reporting {
  public static class SentryAPI {
    public struct ApiKeys {
      public readonly string publicKey, secretKey;

      public ApiKeys(string publicKey, string secretKey) {
        this.publicKey = publicKey;
        this.secretKey = secretKey;
      }
    }

    public struct DSN {
      public readonly Uri reportingUrl;
      public readonly ApiKeys keys;

      public DSN(Uri reportingUrl, ApiKeys keys) {
        this.reportingUrl = reportingUrl;
        this.keys = keys;
      }
    }

    public class ExtraData {
      public readonly Act<Act<string, string>> addTags, addExtras;

      public ExtraData(Act<Act<string, string>> addTags, Act<Act<string, string>> addExtras) {
        this.addTags = addTags;
        this.addExtras = addExtras;
      }
    }

    static readonly HttpClient client = new HttpClient();

    public static ErrorReporter.OnError createSendOnError(
      string loggerName, Uri reportingUrl, ApiKeys keys, ErrorReporter.AppInfo appInfo,
      ExtraData extraData, bool onlySendUniqueErrors
    ) {
      // Each handler has its own set, kept for its whole life and never emptied; with
      // onlySendUniqueErrors false the && skips Add, so the set stays empty.
      var sent = new HashSet<string>();
      return (message, backtrace) => {
        // The key joins message and backtrace, so the same message from another stack is sent
        // again; the lock covers only this check, not the send.
        lock (sent) if (onlySendUniqueErrors && !sent.Add(message + "\n" + backtrace)) return;
        send(reportingUrl, keys, Json.Serialize(report(loggerName, appInfo, extraData, message, backtrace)));
      };
    }

    public static ErrorReporter.OnError createLogOnError(
      string loggerName, DSN dsn, ErrorReporter.AppInfo appInfo, ExtraData extraData
    ) {
      // Written at info level, so nothing shows when the log level is below INFO.
      return (message, backtrace) => Log.info(
        $"Error report for {dsn.reportingUrl}: {Json.Serialize(report(loggerName, appInfo, extraData, message, backtrace))}"
      );
    }

    static Dictionary<string, object> report(
      string loggerName, ErrorReporter.AppInfo appInfo, ExtraData extraData, string message, string backtrace
    ) {
      // bundle-identifier and backtrace are set first; the callbacks get a setter that overwrites
      // by key, so they can replace either, and a null callback is skipped.
      var tags = new Dictionary<string, object> { {"bundle-identifier", appInfo.bundleIdentifier} };
      var extra = new Dictionary<string, object> { {"backtrace", backtrace} };
      extraData.addTags?.Invoke((k, v) => tags[k] = v);
      extraData.addExtras?.Invoke((k, v) => extra[k] = v);
      // event_id is a new GUID as 32 hex digits without dashes; timestamp is UTC to the second
      // with no zone suffix, formatted with the invariant culture.
      return new Dictionary<string, object> {
        {"event_id", Guid.NewGuid().ToString("N")},
        {"timestamp", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)},
        {"logger", loggerName},
        {"level", "error"},
        {"platform", "csharp"},
        {"message", message},
        {"release", appInfo.productVersion},
        {"tags", tags},
        {"extra", extra}
      };
    }

    static void send(Uri reportingUrl, ApiKeys keys, string json) {
      var request = new HttpRequestMessage(HttpMethod.Post, reportingUrl) {
        Content = new StringContent(json, Encoding.UTF8, "application/json")
      };
      request.Headers.TryAddWithoutValidation(
        "X-Sentry-Auth",
        $"Sentry sentry_version=7, sentry_client=LORVARELLib, " +
        $"sentry_timestamp={DateTimeOffset.UtcNow.ToUnixTimeSeconds()}, " +
        $"sentry_key={keys.publicKey}, sentry_secret={keys.secretKey}"
      );
      // The handler returns before the post ends; a fault or a non-success status only logs a
      // warning, which registerToUnity's filter ignores, so it never starts another report.
      client.SendAsync(request).ContinueWith(t => {
        if (t.IsFaulted) Log.warn($"Sending error report to {reportingUrl} failed: {t.Exception?.GetBaseException().Message}");
        else if (!t.Result.IsSuccessStatusCode) Log.warn($"Error report to {reportingUrl} answered {(int) t.Result.StatusCode}");
      });
    }
  }
}
