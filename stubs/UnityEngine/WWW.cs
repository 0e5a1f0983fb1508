// Stands in for Unity's WWW: a real HTTP request, to loopback hosts only (the device has no other network).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {
  public class WWW : CustomYieldInstruction {
    static readonly HttpClient client = new HttpClient();
    readonly Task<(byte[] bytes, string error)> request;

    public string url { get; }

    public WWW(string url) : this(url, null, null) { }

    public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
      this.url = url;
      request = send(url, postData, headers);
    }

    static async Task<(byte[], string)> send(string url, byte[] postData, Dictionary<string, string> headers) {
      try {
        var uri = new Uri(url);
        // A host that is not loopback fails at once with this error in this stub, while Unity's
        // WWW sends the request to any host.
        if (!uri.IsLoopback) return (new byte[0], "Cannot resolve destination host");
        var message = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
        if (postData != null) message.Content = new ByteArrayContent(postData);
        if (headers != null)
          foreach (var h in headers)
            if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value)) message.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
        using (var response = await client.SendAsync(message)) {
          var body = await response.Content.ReadAsByteArrayAsync();
          return (body, response.IsSuccessStatusCode ? null : $"{(int) response.StatusCode} {response.ReasonPhrase}");
        }
      } catch (Exception e) {
        return (new byte[0], e.InnerException?.Message ?? e.Message);
      }
    }

    public bool isDone { get { return request.IsCompleted; } }
    public override bool keepWaiting { get { return !isDone; } }
    public string error { get { return isDone ? request.Result.error : null; } }
    public byte[] bytes { get { return isDone ? request.Result.bytes : new byte[0]; } }
    public string text { get { return Encoding.UTF8.GetString(bytes); } }
  }
}
