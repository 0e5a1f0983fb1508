// Stands in for the UnityEditor namespace: the Android package architectures that the build tools name.
namespace UnityEditor {
  public enum AndroidPackageType { ARM, X86, FAT }
}
