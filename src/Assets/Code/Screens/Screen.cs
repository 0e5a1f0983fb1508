using System.Collections.Generic;
using Assets.Code.Configuration;
using Assets.Code.Init;
using Assets.Code.Models;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens {
  /// <summary>A menu screen that the ScreenController shows one at a time.</summary>
  public class Screen : MonoBehaviour {
    /// <summary>What the game config's screen lists (banners, offerwall, box button) call this screen.</summary>
    public List<ScreensEnum> ScreenType = new List<ScreensEnum>();
    public bool useBackground;
    public string analyticsScreenName;

    protected Analytics analytics;
    protected IObserver<ScreenEvent> eventStream;
    protected GameConfigBase gameConfig;
    protected IRxVal<WorldModel> selectedWorld;

    /// <summary>Whether back returns to this screen after it is left.</summary>
    public virtual bool recordInHistory => true;

    public void init(
      IObserver<ScreenEvent> eventStream, IRxVal<WorldModel> selectedWorld, Analytics analytics,
      GameConfigBase gameConfig
    ) {
      this.eventStream = eventStream;
      this.selectedWorld = selectedWorld;
      this.analytics = analytics;
      this.gameConfig = gameConfig;
      init();
    }

    protected virtual void init() { }

    /// <summary>True when the screen's own content took the back press.</summary>
    public virtual bool handleBack() => false;
  }
}
