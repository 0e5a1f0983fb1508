using System.Collections.Generic;
using Assets.Code.Models;
using Assets.Code.Screens.Forwarded;

namespace Assets.Code.Screens {
  /// <summary>
  /// A screen whose content depends on the selected world: each world's screen is made from the
  /// world's prefab when it is first needed (shown, or asked for) and kept under the forwarder.
  /// </summary>
  public abstract class ScreenForwarder<T> : Screen where T : ForwardedScreen {
    readonly Dictionary<WorldModel, T> screens = new Dictionary<WorldModel, T>();
    T _currentScreen;

    public T currentScreen {
      get {
        forward(selectedWorld.value);
        return _currentScreen;
      }
    }

    protected abstract T getScreen(WorldModel world);
    protected abstract void initScreen();
    protected abstract string screenName { get; }

    protected override void init() {
      analyticsScreenName = screenName;
      selectedWorld.subscribe(world => { if (gameObject.activeSelf) forward(world); });
    }

    void OnEnable() {
      if (selectedWorld != null) forward(selectedWorld.value);
    }

    void forward(WorldModel world) {
      if (screens.TryGetValue(world, out var screen)) {
        if (screen == _currentScreen) return;
        _currentScreen.gameObject.SetActive(false);
        _currentScreen = screen;
        screen.gameObject.SetActive(true);
        return;
      }
      if (_currentScreen) _currentScreen.gameObject.SetActive(false);
      _currentScreen = Instantiate(getScreen(world));
      _currentScreen.transform.SetParent(transform, false);
      _currentScreen.gameObject.SetActive(true);
      screens[world] = _currentScreen;
      _currentScreen.init(world, eventStream, analytics, gameConfig);
      initScreen();
    }

    public override bool handleBack() => currentScreen.handleBack();
  }
}
