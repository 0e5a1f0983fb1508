// Stands in for the OpenIAB billing plugin's event manager: the store's answers wait for the frame loop, as the plugin's messages do.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace OnePF {
  public class OpenIABEventManager : MonoBehaviour {
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<Inventory> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<Purchase> purchaseSucceededEvent;
    public static event Action<int, string> purchaseFailedEvent;
    public static event Action<Purchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;
    public static event Action<string> transactionRestoredEvent;

    static readonly Queue<Action> answers = new Queue<Action>();

    internal static void billingSupported() { answers.Enqueue(() => billingSupportedEvent?.Invoke()); }
    internal static void queryInventorySucceeded(Inventory i) { answers.Enqueue(() => queryInventorySucceededEvent?.Invoke(i)); }
    internal static void queryInventoryFailed(string e) { answers.Enqueue(() => queryInventoryFailedEvent?.Invoke(e)); }
    internal static void purchaseSucceeded(Purchase p) { answers.Enqueue(() => purchaseSucceededEvent?.Invoke(p)); }
    internal static void purchaseFailed(int code, string e) { answers.Enqueue(() => purchaseFailedEvent?.Invoke(code, e)); }
    internal static void consumePurchaseSucceeded(Purchase p) { answers.Enqueue(() => consumePurchaseSucceededEvent?.Invoke(p)); }

    // Lives across scene loads, as the plugin's manager does.
    void Awake() => DontDestroyOnLoad(gameObject);

    // Answers given while these are delivered wait for the next frame.
    void Update() {
      for (var n = answers.Count; n > 0; n--) answers.Dequeue()();
    }
  }
}
