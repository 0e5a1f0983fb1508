/*
 * Holds the process-wide analytics identity and client. The client id and segment are player
 * preferences, created randomly on first run and reused afterwards. The client is a no-op unless
 * analytics settings exist.
 */
using System;
using com.beltelor.GoogleAnalytics;
using com.beltelor.GoogleAnalytics.Implementations;
using com.beltelor.LORVARELLib.Data;
using UnityEngine;

namespace com.beltelor.LORVARELGame {
    public static class LORVARELGameAnalytics {
        public static readonly PrefVal<string> clientId =
            LORVARELLib.Data.PrefVal.player.str("google-analytics-client-id", GAClient.randomClientId);

        public static readonly PrefVal<int> segment =
            LORVARELLib.Data.PrefVal.player.integer("tlpgame-segment", UnityEngine.Random.Range(0, int.MaxValue));

        public static readonly IGAClient analytics =
            LORVARELSettings.analytics.fold(
                () => GAClientNoOpImpl.instance as IGAClient,
                ad => new GAClientImpl(
                    ad.trackingIds, clientId.read, ad.applicationName, ad.applicationVersion, "http://www.google-analytics.com/collect"
                )
            );
    }
}
