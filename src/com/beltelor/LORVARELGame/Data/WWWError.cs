using System.Collections;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELGame.Data {
  /// <summary>A request that finished with an error (no answer, or an HTTP error status).</summary>
  public class WWWError {
    public readonly WWW www;

    public WWWError(WWW www) { this.www = www; }

    public override string ToString() { return $"WWWError[{www.url}: {www.error}]"; }
  }

  static class WWWRequest {
    /// <summary>The finished request, or (Left) the time waited when it takes longer than timeoutS.</summary>
    public static Future<Either<Duration, WWW>> get(string url, float timeoutS) {
      return Future<WWW>.async(p => ASync.StartCoroutine(wait(new WWW(url), p))).timeout(timeoutS);
    }

    static IEnumerator wait(WWW www, Promise<WWW> promise) {
      yield return www;
      promise.complete(www);
    }
  }
}
