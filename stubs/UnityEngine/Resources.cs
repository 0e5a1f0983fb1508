// Stands in for Unity's Resources: assets that the host registers by path (Engine.addResource).
namespace UnityEngine {
  public static class Resources {
    public static T Load<T>(string path) where T : Object {
      return Engine.resources.TryGetValue(path, out var asset) ? asset as T : null;
    }
  }
}
