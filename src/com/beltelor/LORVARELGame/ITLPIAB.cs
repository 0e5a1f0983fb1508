using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELGame {
  public interface IPrefStoredPurchaseProvider {
    IPrefStoredPurchase getPurchase(string sku);
  }

  /// <summary>A sku's purchased flag, kept across restarts, and its store details once known.</summary>
  public interface IPrefStoredPurchase {
    string sku { get; }
    IRxVal<bool> purchased { get; }
    IRxVal<Option<LORVARELSku>> details { get; }
  }

  public interface ITLPIAB : IPrefStoredPurchaseProvider {
    /// <summary>Some once the store says billing is supported, None when it says not.</summary>
    Future<Option<ITLPSupportedIAB>> billingSupported { get; }
  }

  public interface ITLPSupportedIAB : IPrefStoredPurchaseProvider {
    Future<Option<LORVARELPurchase>> purchaseProduct(string sku);
    void restorePurchases();
  }
}
