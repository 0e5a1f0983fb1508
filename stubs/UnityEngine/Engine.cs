// Stands in for Unity's player loop: the host-facing frame loop, component lifecycle, scenes and resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine {
  public static partial class Engine {
    internal static readonly List<GameObject> all = new List<GameObject>();
    static readonly List<GameObject> deferred = new List<GameObject>();
    static readonly List<Object> toDestroy = new List<Object>();
    static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
    internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
    static int deferDepth;
    static bool targetSet;
    static SceneData target;
    static float lastFrame = -1;

    // URLs passed to Application.OpenURL; messages of Debug.LogError and LogException; what GUI.Box drew in the last frame's OnGUI.
    public static readonly List<string> openedUrls = new List<string>();
    public static readonly List<string> errors = new List<string>();
    public static readonly List<(Rect position, Color color)> guiBoxes = new List<(Rect, Color)>();

    internal static SceneData creationScene { get { return targetSet ? target : SceneManager.active; } }

    // Registers a scene that SceneManager can load by name; `build` creates its root objects.
    public static void addScene(string name, Action build) { SceneManager.register(name, build); }

    // Makes `asset` what Resources.Load returns for `path`.
    public static void addResource(string path, Object asset) { resources[path] = asset; }

    // Runs `build` with new objects created as assets (prefabs): outside every scene, never awoken or updated.
    public static T prefab<T>(Func<T> build) {
      T result = default(T);
      buildIn(null, () => result = build());
      return result;
    }

    internal static void buildIn(SceneData scene, Action build) {
      var (oldSet, old) = (targetSet, target);
      (targetSet, target) = (true, scene);
      try { deferActivation(build); }
      finally { (targetSet, target) = (oldSet, old); }
    }

    // Awake and OnEnable of objects made inside `a` wait until it returns (as when Unity loads a scene).
    internal static void deferActivation(Action a) {
      deferDepth++;
      try { a(); }
      finally {
        if (--deferDepth == 0) {
          var list = deferred.ToArray();
          deferred.Clear();
          foreach (var go in list) refresh(go);
        }
      }
    }

    public static void step() {
      var now = Time.realtimeSinceStartup;
      var dt = lastFrame < 0 ? Time.fixedDeltaTime : Math.Min(now - lastFrame, 1 / 3f);
      lastFrame = now;
      Time.frameCount++;
      Time.frameDelta = dt * Time.timeScale;
      Time.frameTime += Time.frameDelta;
      SceneManager.process();
      for (var i = 0; i < 5 && sendAll("Start", false) > 0; i++) { }
      while (Time.fixedTime + Time.fixedDeltaTime <= Time.frameTime) {
        Time.fixedTime += Time.fixedDeltaTime;
        Time.inFixedStep = true;
        try {
          sendAll("FixedUpdate", true);
          Physics2D.simulate(Time.fixedDeltaTime);
          Coroutines.resume(Coroutines.FIXED);
        } finally { Time.inFixedStep = false; }
      }
      sendAll("Update", true);
      Coroutines.resume(Coroutines.UPDATE);
      sendAll("LateUpdate", true);
      guiBoxes.Clear();
      sendAll("OnGUI", true);
      destroyPending();
    }

    // Runs frames in real time (at Application.targetFrameRate, 60 by default) for `seconds`.
    public static void runFor(float seconds) {
      var end = Time.realtimeSinceStartup + seconds;
      do frame(); while (Time.realtimeSinceStartup < end);
    }

    // Runs frames in real time until `done` holds (true) or `timeoutSeconds` pass (false).
    public static bool runUntil(Func<bool> done, float timeoutSeconds) {
      var end = Time.realtimeSinceStartup + timeoutSeconds;
      while (!done()) {
        if (Time.realtimeSinceStartup >= end) return false;
        frame();
      }
      return true;
    }

    static void frame() {
      var start = Time.realtimeSinceStartup;
      step();
      var period = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
      var rest = period - (Time.realtimeSinceStartup - start);
      Thread.Sleep(rest > 0 ? (int) (rest * 1000) : 0);
    }

    // Active objects of the loaded scenes, depth first in hierarchy order.
    public static IEnumerable<GameObject> onScreen() {
      return SceneManager.liveScenes().SelectMany(s => new Scene(s).GetRootGameObjects()).SelectMany(activeTree);
    }

    static IEnumerable<GameObject> activeTree(GameObject go) {
      if (!go || !go.activeSelf) return Enumerable.Empty<GameObject>();
      return new[] {go}.Concat(go.transform.children.ToArray().SelectMany(c => activeTree(c.gameObject)));
    }

    // A pointer press on `go`: down, up and click go to the nearest object upwards that handles each.
    public static bool click(GameObject go) {
      if (!isLive(go)) return false;
      var data = new PointerEventData();
      var down = send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
      var up = send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
      return send<IPointerClickHandler>(go, h => h.OnPointerClick(data)) || down || up;
    }

    // A pointer held down on `go` while frames run for `seconds`, then lifted.
    public static bool hold(GameObject go, float seconds) {
      if (!isLive(go)) return false;
      var data = new PointerEventData();
      var down = send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
      runFor(seconds);
      send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
      return down;
    }

    static bool send<H>(GameObject go, Action<H> action) {
      for (var t = go.transform; t != null; t = t.parent) {
        var handlers = t.gameObject.components.Where(c => c is H && c.enabledCalled).Cast<H>().ToArray();
        if (handlers.Length == 0) continue;
        foreach (var h in handlers) {
          try { action(h); } catch (Exception e) { Debug.LogException(e); }
        }
        return true;
      }
      return false;
    }

    // Sets every empty serialized field under `root` as Unity's loader leaves it: strings "", arrays and
    // serializable classes new, and object references blank placeholders (new children of the owner).
    public static void fillPlaceholders(GameObject root) { deferActivation(() => Cloner.fill(root, 0)); }

    // Destroys every object and scene: a fresh engine for the next test.
    public static void reset() {
      foreach (var go in all.ToArray()) destroyNow(go);
      all.Clear();
      toDestroy.Clear();
      resources.Clear();
      errors.Clear();
      openedUrls.Clear();
      Coroutines.running.Clear();
      SceneManager.reset();
    }

    internal static void register(GameObject go) { all.Add(go); }

    internal static bool isLive(GameObject go) {
      return go && go.sceneData != null && go.sceneData.loaded && go.activeInHierarchy;
    }

    internal static IEnumerable<GameObject> liveObjects() { return all.Where(isLive).ToArray(); }

    internal static void moveToScene(GameObject go, SceneData scene) {
      go.sceneData = scene;
      foreach (var c in go.transform.children) moveToScene(c.gameObject, scene);
    }

    // Brings Awake, OnEnable and OnDisable of `go` and its children up to date with their active flags.
    internal static void refresh(GameObject go) {
      if (deferDepth > 0) { deferred.Add(go); return; }
      if (!go) return;
      foreach (var c in go.components.ToArray()) {
        if (c.destroyed) continue;
        var live = isLive(go);
        if (live && !c.awoken) { c.awoken = true; send(c, "Awake"); }
        var on = isLive(go) && !c.destroyed && (!(c is Behaviour b) || b.enabled);
        if (on && !c.enabledCalled) { c.enabledCalled = true; send(c, "OnEnable"); }
        else if (!on && c.enabledCalled) {
          c.enabledCalled = false;
          send(c, "OnDisable");
          if (!isLive(go)) Coroutines.stopAll(c);
        }
      }
      foreach (var child in go.transform.children.ToArray()) refresh(child.gameObject);
    }

    static int sendAll(string message, bool startedOnly) {
      var count = 0;
      foreach (var go in all.ToArray())
        foreach (var c in go.components.ToArray()) {
          if (!(c is MonoBehaviour) || !c.enabledCalled || c.started != startedOnly) continue;
          if (!startedOnly) c.started = true;
          send(c, message);
          count++;
        }
      return count;
    }

    internal static void send(Component c, string message, params object[] args) {
      if (!(c is MonoBehaviour mb)) return;
      var m = find(c.GetType(), message);
      if (m == null || m.GetParameters().Length != args.Length) return;
      try {
        if (m.Invoke(c, args) is IEnumerator routine) mb.StartCoroutine(routine);
      } catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
    }

    static MethodInfo find(Type type, string message) {
      if (messages.TryGetValue((type, message), out var m)) return m;
      for (var t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
        m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
          .FirstOrDefault(x => x.Name == message && !x.IsGenericMethod);
      return messages[(type, message)] = m;
    }

    internal static void destroyLater(Object o) { toDestroy.Add(o); }

    static void destroyPending() {
      while (toDestroy.Count > 0) {
        var list = toDestroy.ToArray();
        toDestroy.Clear();
        foreach (var o in list) destroyNow(o);
      }
    }

    internal static void destroyNow(Object o) {
      if (o.destroyed) return;
      if (o is GameObject go) {
        foreach (var c in go.components.ToArray()) destroyComponent(c);
        foreach (var child in go.transform.children.ToArray()) destroyNow(child.gameObject);
        go.transform.parentT?.children.Remove(go.transform);
        all.Remove(go);
        go.destroyed = true;
      } else if (o is Component c) {
        if (c is Transform) return;
        destroyComponent(c);
        c.gameObject.components.Remove(c);
      } else o.destroyed = true;
    }

    static void destroyComponent(Component c) {
      if (c.enabledCalled) { c.enabledCalled = false; send(c, "OnDisable"); }
      if (c.awoken) send(c, "OnDestroy");
      c.destroyed = true;
      Coroutines.stopAll(c);
    }
  }
}
