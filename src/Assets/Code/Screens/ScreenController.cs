using System.Collections.Generic;
using Assets.Code.Configuration;
using Assets.Code.Init;
using Assets.Code.Models;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Events;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.Screens {
  /// <summary>
  /// Shows one screen at a time and keeps the screens left behind, so back returns to them. Back
  /// first closes the newest dialog, then lets the shown screen handle it.
  /// </summary>
  public class ScreenController {
    readonly RxRef<Screen> _active;
    public IRxVal<Screen> active => _active;
    readonly Subject<ScreenEvent> events = new Subject<ScreenEvent>();
    public IObservable<ScreenEvent> eventStream => events;

    readonly Stack<Screen> history = new Stack<Screen>();
    readonly Analytics analytics;

    /// <summary>The start screen counts as shown from here on, but stays hidden until changeScreen.</summary>
    public ScreenController(
      ScreensBinding screens, IRxRef<WorldModel> selectedWorld, Analytics analytics, GameConfigBase gameConfig
    ) {
      this.analytics = analytics;
      _active = new RxRef<Screen>(screens.start);
      foreach (var screen in screens.allScreens) screen.init(events, selectedWorld, analytics, gameConfig);
    }

    /// <summary>A screen is kept once: changing to one left behind goes back to it.</summary>
    public void changeScreen(Screen screen) {
      if (history.Contains(screen)) { backTo(screen); return; }
      var current = _active.value;
      if (current != screen) {
        current.gameObject.SetActive(false);
        if (current.recordInHistory) history.Push(current);
      }
      show(screen);
    }

    public void back() {
      if (ModalDialog.handleBack()) return;
      if (_active.value.handleBack()) return;
      if (history.Count == 0) return;
      _active.value.gameObject.SetActive(false);
      show(history.Pop());
    }

    /// <summary>Drops the screens shown after `screen` and shows it; without it in the history, only shows it.</summary>
    public void backTo(Screen screen) {
      if (!history.Contains(screen)) { changeScreen(screen); return; }
      _active.value.gameObject.SetActive(false);
      while (history.Peek() != screen) history.Pop();
      show(history.Pop());
    }

    void show(Screen screen) {
      screen.gameObject.SetActive(true);
      _active.value = screen;
      analytics.client.AppView(new GAAppView(screen.analyticsScreenName));
    }
  }

}
