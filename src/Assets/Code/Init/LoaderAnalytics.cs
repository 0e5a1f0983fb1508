using com.beltelor.GoogleAnalytics;
using UnityEngine;

namespace Assets.Code.Init {
  /// <summary>
  /// Forwards every hit to the wrapped client only when running outside the Unity editor, so editor
  /// play sessions send no analytics.
  /// </summary>
  public class LoaderAnalytics : IGAClient {
    readonly IGAClient backing;

    public LoaderAnalytics(IGAClient backing) {
      this.backing = backing;
    }

    bool isApp => ! Application.isEditor;
    public void Event(GAEvent data) { if (isApp) backing.Event(data); }
    public void AppView(GAAppView data) { if (isApp) backing.AppView(data); }
    public void Item(GAItem data) { if (isApp) backing.Item(data); }
    public void Timing(GATiming data) { if (isApp) backing.Timing(data); }
  }
}
