// Stands in for Unity's GameObject, Component, Behaviour and MonoBehaviour: the object hierarchy and its active flags.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine {
  public sealed partial class GameObject : Object {
    internal readonly List<Component> components = new List<Component>();
    internal SceneData sceneData;
    internal bool activeFlag = true;

    /// <summary>
    /// Any int is stored here; Unity accepts only layers 0 to 31 and logs an error for other
    /// values.
    /// </summary>
    public int layer { get; set; }
    public Transform transform { get; private set; }
    public GameObject gameObject { get { return this; } }
    public bool activeSelf { get { return activeFlag; } }
    public bool activeInHierarchy {
      get { return activeFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
    }

    public GameObject() : this("New Game Object") { }

    public GameObject(string name, params Type[] components) {
      this.name = name;
      var rect = components.Contains(typeof(RectTransform));
      transform = rect ? new RectTransform() : new Transform();
      transform.gameObject = this;
      this.components.Add(transform);
      sceneData = Engine.creationScene;
      Engine.register(this);
      foreach (var t in components) if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
    }

    public void SetActive(bool value) {
      if (activeFlag == value) return;
      activeFlag = value;
      Engine.refresh(this);
    }

    public T AddComponent<T>() where T : Component { return (T) AddComponent(typeof(T)); }

    public Component AddComponent(Type type) {
      var c = (Component) Activator.CreateInstance(type, true);
      c.gameObject = this;
      components.Add(c);
      Engine.refresh(this);
      return c;
    }

    public T GetComponent<T>() { return GetComponents<T>().FirstOrDefault(); }
    public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }
    public T[] GetComponentsInChildren<T>(bool includeInactive) {
      var result = new List<T>();
      GetComponentsInChildren(includeInactive, result);
      return result.ToArray();
    }

    public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) {
      result.Clear();
      collect(this, includeInactive, result);
    }

    static void collect<T>(GameObject go, bool includeInactive, List<T> result) {
      if (!go || !includeInactive && !go.activeInHierarchy) return;
      result.AddRange(go.GetComponents<T>());
      foreach (var child in go.transform.children.ToArray()) collect(child.gameObject, includeInactive, result);
    }
  }

  public partial class Component : Object {
    internal bool awoken, enabledCalled, started;
    public GameObject gameObject { get; internal set; }
    public Transform transform { get { return gameObject.transform; } }

    public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
    public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
    public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { gameObject.GetComponentsInChildren(includeInactive, result); }
  }

  public class Behaviour : Component {
    bool enabledFlag = true;
    public bool enabled {
      get { return enabledFlag; }
      set { if (enabledFlag == value) return; enabledFlag = value; if (gameObject) Engine.refresh(gameObject); }
    }
  }

  public partial class MonoBehaviour : Behaviour {
    public Coroutine StartCoroutine(IEnumerator routine) {
      if (!gameObject.activeInHierarchy) {
        Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
        return null;
      }
      return Coroutines.start(this, routine);
    }

    public void StopCoroutine(Coroutine routine) { if (routine != null) routine.stopped = true; }
  }
}
