// Stands in for UnityEditor, Unity's editor API (imported by the build tools, nothing of it called yet).
namespace UnityEditor {
  public static class EditorApplication {}
}
