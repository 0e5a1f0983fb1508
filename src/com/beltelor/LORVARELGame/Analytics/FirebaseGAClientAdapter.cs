/*
 * Forwards analytics calls to Firebase Analytics as Firebase events. Each GA-style method collects
 * only its non-null fields into a parameter map and routes it through Event(name, parameters).
 * That method validates the event, then either logs it to Firebase or reports the validation
 * errors. Firebase itself is configured and called only on Android; on other platforms events are
 * still built and validated.
 */
using System.Collections.Generic;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Android.Bindings.Firebase.Analytics;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;

using Param = com.beltelor.LORVARELLib.Functional.OneOf<string, long, double>;

namespace com.beltelor.LORVARELGame.Analytics {
  public class FirebaseGAClientAdapter : IGAClient {
    readonly ILog log;
    /// <summary>
    /// On other platforms the constructor only keeps the logger, leaving the user id and session
    /// timeout unset.
    /// </summary>
    public FirebaseGAClientAdapter(FirebaseUserId userId, Duration sessionTimeout, ILog log) {
      this.log = log;
      if (Application.platform == RuntimePlatform.Android) {
        var fa = FirebaseAnalytics.instance;
        fa.setUserId(userId);
        fa.setSessionTimeoutDuration(sessionTimeout);
      }
    }

    public void Event(string name, IDictionary<string, Param> parameters) {
      var evtOrErr = FirebaseEvent.a(name, parameters);
      if (log.isDebug) log.debug("Firebase event: " + evtOrErr);
      // rightValue holds the built event on success; the loop body returns, so the error path
      // below runs only when no event could be built.
      foreach (var evt in evtOrErr.rightValue) {
        if (Application.platform == RuntimePlatform.Android) 
          FirebaseAnalytics.instance.logEvent(evt);
        return;
      }
      var errors = evtOrErr.leftOrThrow.mkString("\n");
      log.error($"Firebase event {name} dropped: {errors}");
    }

    #region GA events

    public void Event(GAEvent data) {
      var parameters = FirebaseEvent.createEmptyParams();
      // Both generic events and timings carry a type tag, "event" here and "timing" in Timing.
      parameters.Add("type", FirebaseEvent.param("event"));
      if (data.category != null) parameters.Add("category", FirebaseEvent.param(data.category));
      if (data.action != null) parameters.Add("action", FirebaseEvent.param(data.action));
      if (data.label != null) parameters.Add("label", FirebaseEvent.param(data.label));
      if (data.value != null) parameters.Add("value", FirebaseEvent.param(data.value.Value));
      Event("event", parameters);
    }

    public void AppView(GAAppView data) {
      var parameters = FirebaseEvent.createEmptyParams();
      // Only the screen name is given Trim.Right when converted with param.
      if (data.screenName != null) parameters.Add("screen_name", FirebaseEvent.param(data.screenName, FirebaseEvent.Trim.Right));
      Event("app_view", parameters);
    }

    public void Item(GAItem data) {
      // Items have no Firebase mapping; the call is logged as an error and the data is dropped.
      log.error(string.Format("{0} does not support {1}!", nameof(FirebaseGAClientAdapter), nameof(GAItem)));
    }

    public void Timing(GATiming data) {
      var parameters = FirebaseEvent.createEmptyParams();
      parameters.Add("type", FirebaseEvent.param("timing"));
      parameters.Add("time_ms", FirebaseEvent.param(data.timeMs));
      if (data.category != null) parameters.Add("category", FirebaseEvent.param(data.category));
      if (data.name != null) parameters.Add("name", FirebaseEvent.param(data.name));
      if (data.label != null) parameters.Add("label", FirebaseEvent.param(data.label));
      Event("timing", parameters);
    }

    #endregion
  }
}
