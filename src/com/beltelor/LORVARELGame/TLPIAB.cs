/*
 * Creates the billing wrapper and defines the init options passed to it. The options are an
 * InitData marker interface: either do-not-initialize or a supported-platform variant (iOS,
 * Android with a public key, or Editor). Parameterless variants are singletons with private
 * constructors. An extension narrows a future purchase to successful ones only.
 */
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELLib.Concurrent;
using System.Collections.Immutable;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using System.Linq;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELGame {
    // Wrapper on top of OpenIAB. 
    // It adds an extra layer for our specific game needs.
    // Also isolates dependance from OpenIAB.
    public static class TLPIAB {
        /// <summary>
        /// Always builds the real implementation, whichever InitData variant is given.
        /// </summary>
        public static ITLPIAB create(IGAClient analytics, InitData opts, ImmutableArray<string> skus) {
            return new RealTLPIAB(analytics, opts, skus);
        }

        /// <summary>
        /// Cancelled and refunded purchases become None, so only the PURCHASED state passes
        /// through.
        /// </summary>
        public static Future<Option<LORVARELPurchase>> purchased(this Future<Option<LORVARELPurchase>> fgp) =>
            fgp.map(opt => opt.filter(gp => gp.state == LORVARELPurchase.State.PURCHASED));

        public interface InitData {}
        public class DoNotInitializeInitData : InitData {
            DoNotInitializeInitData() {}
            public static readonly DoNotInitializeInitData instance = new DoNotInitializeInitData();
        }

        public interface SupportedPlatformInitData: InitData { }

        public class IOSInitData: SupportedPlatformInitData {
            IOSInitData() { }
            public static readonly IOSInitData instance = new IOSInitData();
        }

        /// <summary>
        /// The only variant that carries data: the public key passed in at construction.
        /// </summary>
        public class AndroidInitData: SupportedPlatformInitData {
            public readonly string publicKey;

            public AndroidInitData(string publicKey) {
                this.publicKey = publicKey;
            }
        }

        public class EditorInitData: SupportedPlatformInitData {
            EditorInitData() { }
            public static readonly EditorInitData instance = new EditorInitData();
        }
    }
}
