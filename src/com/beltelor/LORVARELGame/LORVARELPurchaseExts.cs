/*
 * Wraps OpenIAB product consumption in an extension method that returns a Future. consume hands
 * the purchase to consumeQueue, whose handler attaches one success listener and one failure
 * listener to the global OpenIAB consume events. It then starts the consume call from the
 * purchase's serialized form. The Future yields None when consumption succeeds and Some(error
 * message) when it fails.
 */
using System;
using com.beltelor.LORVARELLib.Concurrent;
using OnePF;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame {
  public static class LORVARELPurchaseExts {
    static readonly  ASyncOneAtATimeQueue<LORVARELPurchase, Option<string>> consumeQueue = 
      new ASyncOneAtATimeQueue<LORVARELPurchase, Option<string>>((purchase, promise) => {
        // side effects
        Action<Purchase> onSuccess = null;
        Action<string> onError = null;
        Action unsubscribe = () => {
          OpenIABEventManager.consumePurchaseSucceededEvent -= onSuccess;
          OpenIABEventManager.consumePurchaseFailedEvent -= onError;
        };

        // method body
        onSuccess = _purchase => {
          // Either outcome detaches both listeners before completing, so later consume events no
          // longer reach this promise.
          unsubscribe();
          promise.tryComplete(Option<string>.None);
        };
        onError = error => {
          unsubscribe();
          promise.tryComplete(error.some());
        };

        OpenIABEventManager.consumePurchaseSucceededEvent += onSuccess;
        OpenIABEventManager.consumePurchaseFailedEvent += onError;

        OpenIAB.consumeProduct(new Purchase(purchase.openIABSerialized));
      });

    public static Future<Option<string>> consume(this LORVARELPurchase purchase) => consumeQueue.query(purchase);
  }
}
