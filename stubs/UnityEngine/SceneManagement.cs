// Stands in for Unity's UnityEngine.SceneManagement: scenes that the host registers by name (Engine.addScene).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement {
  internal class SceneData {
    internal string name;
    internal int buildIndex = -1;
    internal bool loaded;
  }

  public struct Scene {
    internal readonly SceneData data;
    internal Scene(SceneData data) { this.data = data; }

    public int buildIndex { get { return data?.buildIndex ?? -1; } }
    public bool isLoaded { get { return data != null && data.loaded; } }

    public GameObject[] GetRootGameObjects() {
      var d = data;
      return Engine.all.Where(go => go.sceneData == d && go.transform.parent == null).ToArray();
    }
  }

  public enum LoadSceneMode { Single, Additive }

  public static class SceneManager {
    class Load {
      internal AsyncOperation op;
      internal string name;
      internal LoadSceneMode mode;
      internal int frame;
      internal bool async;
    }

    static readonly List<(string name, Action build)> registered = new List<(string, Action)>();
    static readonly List<Load> pending = new List<Load>();
    static readonly List<SceneData> loaded = new List<SceneData>();
    static SceneData dontDestroy;
    internal static SceneData active;

    static SceneManager() { reset(); }

    internal static void reset() {
      registered.Clear();
      pending.Clear();
      loaded.Clear();
      dontDestroy = new SceneData {name = "DontDestroyOnLoad", loaded = true};
      active = new SceneData {name = "", loaded = true};
      loaded.Add(active);
    }

    internal static void register(string name, Action build) {
      registered.RemoveAll(r => r.name == name);
      registered.Add((name, build));
    }

    internal static IEnumerable<SceneData> liveScenes() { return loaded.Concat(new[] {dontDestroy}); }

    internal static void moveToDontDestroy(GameObject root) {
      if (root.sceneData != null) Engine.moveToScene(root, dontDestroy);
    }

    public static Scene GetActiveScene() { return new Scene(active); }

    public static Scene GetSceneByName(string name) { return new Scene(loaded.FirstOrDefault(s => s.name == name)); }

    public static void LoadScene(string sceneName) { request(sceneName, LoadSceneMode.Single, false); }

    public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return request(sceneName, mode, true); }

    static AsyncOperation request(string sceneName, LoadSceneMode mode, bool async) {
      if (registered.All(r => r.name != sceneName)) {
        Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings");
        return null;
      }
      var load = new Load {op = new AsyncOperation(), name = sceneName, mode = mode, frame = Time.frameCount, async = async};
      pending.Add(load);
      return load.op;
    }

    public static bool UnloadScene(int sceneBuildIndex) {
      var scene = loaded.FirstOrDefault(s => s.buildIndex == sceneBuildIndex);
      if (scene == null) return false;
      unload(scene);
      return true;
    }

    // Loads requested in an earlier frame, in order. An async one loads over frames up to 0.9,
    // then activates in a later frame when allowed.
    internal static void process() {
      while (pending.Count > 0) {
        var load = pending[0];
        if (load.frame >= Time.frameCount) return;
        if (load.async && load.op.progress < 0.9f) {
          // Progress climbs a fixed 0.3 per pass, whatever the scene, unlike Unity's real loading:
          // it reads 0.3, 0.6, then 0.9, and activates on a later pass.
          load.op.progress = Math.Min(0.9f, load.op.progress + 0.3f);
          return;
        }
        if (!load.op.allowSceneActivation) return;
        pending.RemoveAt(0);
        activate(load);
      }
    }

    static void activate(Load load) {
      // The build index is the scene's place in registration order, standing for Unity's build
      // settings; registering a name again moves it last.
      var index = registered.FindIndex(r => r.name == load.name);
      if (load.mode == LoadSceneMode.Single) foreach (var s in loaded.ToArray()) unload(s);
      var scene = new SceneData {name = load.name, buildIndex = index, loaded = true};
      loaded.Add(scene);
      if (load.mode == LoadSceneMode.Single) active = scene;
      Engine.buildIn(scene, registered[index].build);
      load.op.progress = 1;
      load.op.isDone = true;
    }

    static void unload(SceneData scene) {
      foreach (var go in new Scene(scene).GetRootGameObjects()) Engine.destroyNow(go);
      scene.loaded = false;
      loaded.Remove(scene);
      if (active == scene) active = loaded.FirstOrDefault() ?? scene;
    }
  }
}
