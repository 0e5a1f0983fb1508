/*
 * Defines the immutable inputs for each Gradle template. A library project needs the Unity classes
 * jar path and extra dependency lines. The build script block needs its classpath dependency
 * lines. The main application project needs SDK and version numbers, a nested build script, the
 * application id, dependencies and trailing text.
 */
using System.Collections.Immutable;
using com.beltelor.LORVARELLib.Filesystem;

namespace com.beltelor.LORVARELGame.BuildTools.Gradle {
  internal static partial class GradleTemplates {
    // Structs to support autocompletion and to define required data for all templates. 
    // If something is missing in these structs, then they won't compile.

    internal struct LibTemplateData {
      public readonly PathStr unityClassesJarPath;
      public readonly ImmutableList<string> dependencies;

      public LibTemplateData(
        PathStr unityClassesJarPath,
        ImmutableList<string> dependencies
      ) {
        this.unityClassesJarPath = unityClassesJarPath;
        this.dependencies = dependencies;
      }
    }

    internal struct BuildScriptData {
      public readonly ImmutableList<string> dependencies;

      public BuildScriptData(ImmutableList<string> dependencies) {
        this.dependencies = dependencies;
      }
    }

    internal struct MainTemplateData {
      /// <summary>
      /// Must be at least 14 or mainTemplate throws. It becomes the prod flavor's minSdkVersion.
      /// </summary>
      public readonly int minSdkVersion;
      /// <summary>
      /// Base version code. Each APK's final code is its ABI flavor code times 1000 plus this
      /// value.
      /// </summary>
      public readonly int versionCode;
      public readonly BuildScriptData buildScript;
      public readonly string bundleIdentifier;
      public readonly string endOfFile;
      public readonly ImmutableList<string> dependencies;

      public MainTemplateData(
        int minSdkVersion, int versionCode, BuildScriptData buildScript, string bundleIdentifier, 
        ImmutableList<string> dependencies, string endOfFile
      ) {
        this.minSdkVersion = minSdkVersion;
        this.versionCode = versionCode;
        this.buildScript = buildScript;
        this.bundleIdentifier = bundleIdentifier;
        this.dependencies = dependencies;
        this.endOfFile = endOfFile;
      }
    }
  }
}
