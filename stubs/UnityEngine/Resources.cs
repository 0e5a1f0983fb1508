// Stands in for Unity's Resources: no asset is registered, so every load finds nothing.
namespace UnityEngine {
  public static class Resources {
    public static T Load<T>(string path) where T : Object { return null; }
  }
}
