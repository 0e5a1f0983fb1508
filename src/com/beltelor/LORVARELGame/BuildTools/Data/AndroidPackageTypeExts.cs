/*
 * Maps each Android package type to the architecture name used in Gradle flavors, and derives from
 * it the Gradle task name and the expected APK file name.
 */
using System;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEditor;

namespace com.beltelor.LORVARELGame.BuildTools.Data {
  public static class AndroidPackageTypeExts {
    /// <summary>
    /// Only ARM, X86 and FAT are mapped. Any other value throws ArgumentException, and so do both
    /// helpers below.
    /// </summary>
    public static string toGradleArch(this AndroidPackageType t) {
      return t == AndroidPackageType.ARM 
        ? "Arm" 
        : t == AndroidPackageType.X86 
        ? "X86" 
        : t == AndroidPackageType.FAT 
        ? "Fat" 
        : F.throws<string>(new ArgumentException($"Unknown {nameof(AndroidPackageType)}: {t}"));
    }

    public static string gradleBuildCommand(this AndroidPackageType t) {
      return $"assemble{t.toGradleArch()}ProdRelease";
    }

    /// <summary>
    /// For ARM and product "Game" this gives "Game-arm-prod-release.apk".
    /// </summary>
    public static string apkName(this AndroidPackageType t, string productName) {
      return $"{productName}-{t.toGradleArch().ToLower()}-prod-release.apk";
    }
  }
}
