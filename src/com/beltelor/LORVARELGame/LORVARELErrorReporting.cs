/*
 * Registers a Sentry error reporter with Unity, once per app run, through the static constructor.
 * For each configured reporting setup, it attaches the stored analytics client id and segment as
 * extra data. With a DSN it either sends reports (non-debug) or only logs them (debug); without a
 * DSN nothing is registered.
 */
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Logger.Reporting;
using JetBrains.Annotations;
using UnityEngine;

namespace com.beltelor.LORVARELGame {
    public static class LORVARELErrorReporting {
        static LORVARELErrorReporting() {
            // Setup error reporting
            LORVARELSettings.errorReportingData.each(eData => {
                SentryAPI.ExtraData extraData = new SentryAPI.ExtraData(add => {
                    add("AnalyticsClientId", LORVARELGameAnalytics.clientId.read);
                    add("LORVARELGameSegment", LORVARELGameAnalytics.segment.read.ToString());
                }, null);

                // Holds None when no DSN is configured, so the each below registers nothing.
                Option<ErrorReporter.OnError>
                    onError = eData.sentryDsn.map(dsn =>
                        !Log.isDebug
                            ? SentryAPI.createSendOnError(
                                "tlpgame", dsn.reportingUrl, dsn.keys, eData.appInfo, extraData,
                                eData.onlySendUniqueErrors
                            )
                            : SentryAPI.createLogOnError("tlpgame", dsn, eData.appInfo, extraData)
                    );
                onError.each(f => {
                    if (Log.isDebug) Log.rdebug("Registered sentry error reporter");
                    ErrorReporter.registerToUnity(f);
                });
            });
        }

        /// <summary>
        /// Empty on purpose: calling it forces the static constructor above to run, and the
        /// constructor runs only once.
        /// </summary>
        public static void init() {}
    }
}
