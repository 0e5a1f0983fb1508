/*
 * Fans each hit out to all wrapped clients in array order, passing the same data object to each.
 */
namespace com.beltelor.GoogleAnalytics {
  /// <summary>Sends every hit to each of its clients, in order.</summary>
  public class MultiGAClient : IGAClient {
    readonly IGAClient[] clients;

    public MultiGAClient(params IGAClient[] clients) { this.clients = clients; }

    /// <summary>
    /// An exception from one client stops the clients after it.
    /// </summary>
    public void Event(GAEvent data) { foreach (var c in clients) c.Event(data); }
    public void AppView(GAAppView data) { foreach (var c in clients) c.AppView(data); }
    public void Item(GAItem data) { foreach (var c in clients) c.Item(data); }
    public void Timing(GATiming data) { foreach (var c in clients) c.Timing(data); }
  }
}
