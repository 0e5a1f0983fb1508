// Stands in for UnityEngine.Assertions, Unity's assertions (imported, nothing of it called yet).
namespace UnityEngine.Assertions {
  public static class Assert {}
}
