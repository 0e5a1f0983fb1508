/*
 * Wraps a base analytics client in layers and adds configured dimensions once configuration
 * arrives. On Android the constructor first wraps the client with the install referrer. It then
 * fans the client out to Firebase when a Firebase user id can be made. Calls go to the
 * dimension-carrying client once the config future holds a value, and to the plain wrapped client
 * until then.
 */
using com.beltelor.GoogleAnalytics;
using com.beltelor.GoogleAnalytics.Implementations;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Android.Bindings.Firebase.Analytics;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;

namespace com.beltelor.LORVARELGame.Analytics {
  public class LORVARELAnalytics : IGAClient {
    readonly IGAClient withoutDimensions;
    readonly Future<IGAClient> withDimensions;

    public LORVARELAnalytics(
      IGAClient withoutDimensions, Future<LORVARELConfig> config
    ) {
      if (Application.platform == RuntimePlatform.Android) {
        // The loop body runs only when an install referrer is present.
        foreach (var installReferrer in AndroidActivity.installReferrer.map(GAReferrer.fromQueryString)) {
          if (Log.isDebug) Log.rdebug("Wrapping analytics into default referrer: " + installReferrer);
          withoutDimensions = GAClient.withDefaultReferrer(withoutDimensions, installReferrer);
        }
      }

      {
        var userId = LORVARELGameAnalytics.clientId.value;
        FirebaseUserId.create(userId).voidFold(
          err => { if (Log.isWarn) Log.warn(string.Format("Can't create firebase user id from '{0}': {1}", userId, err)); },
          firebaseUserId => {
            withoutDimensions = new MultiGAClient(
              withoutDimensions,
              new FirebaseGAClientAdapter(
                firebaseUserId, 5.minutes(), Log.defaultLogger
              )
            );
          }
        );
      }

      this.withoutDimensions = withoutDimensions;

      // The lambda captures the parameter after all reassignments, so the dimensions wrap the
      // fully layered client.
      withDimensions = config.map(cfg =>
        GAClient.withBaseDimensions(withoutDimensions, cfg.gaDimensionData.values)
      );
    }

    IGAClient client {
      get { return withDimensions.value.getOrElse(withoutDimensions); }
    }

    public void Event(GAEvent data) { client.Event(data); }
    public void AppView(GAAppView data) { client.AppView(data); }
    public void Item(GAItem data) { client.Item(data); }
    public void Timing(GATiming data) { client.Timing(data); }
  }
}
