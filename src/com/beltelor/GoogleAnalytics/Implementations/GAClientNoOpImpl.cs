namespace com.beltelor.GoogleAnalytics.Implementations {
  /// <summary>Drops every hit: the client for a game without analytics settings.</summary>
  public class GAClientNoOpImpl : IGAClient {
    public static readonly GAClientNoOpImpl instance = new GAClientNoOpImpl();

    GAClientNoOpImpl() {}

    public void Event(GAEvent data) {}
    public void AppView(GAAppView data) {}
    public void Item(GAItem data) {}
    public void Timing(GATiming data) {}
  }
}
