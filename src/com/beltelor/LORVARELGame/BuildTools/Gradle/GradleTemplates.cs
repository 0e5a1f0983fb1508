/*
 * Builds the text of Gradle files for the Android project by string interpolation: the
 * settings.gradle include line, gradle.properties lines, a library project script and the main
 * application script. Both project scripts start with a shared buildscript block followed by a
 * snippet that disables lint tasks. The main script defines an ABI flavor dimension and a dev/prod
 * dimension, release signing read from Gradle properties, and a hook that derives each variant's
 * version code. Literal braces inside the interpolated strings are doubled so that Gradle sees
 * single braces.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELLib.Extensions;

namespace com.beltelor.LORVARELGame.BuildTools.Gradle {
  internal static partial class GradleTemplates {
    /// <summary>
    /// Appended right after the buildscript block in both the library and main scripts.
    /// </summary>
    public const string noLint = @"
// Having a lint with unity projects is pointless...
tasks.whenTaskAdded { task ->
    if (task.name.startsWith('lint')) {
        task.enabled = false
    }
}
";

    public const string projectGradleProperties = @"
android.useDeprecatedNdk=true
org.gradle.parallel=true
org.gradle.configureondemand=true
";

    public static string asLibraryDependency(this string libraryName) {
      // For "foo" this gives compile project(':foo'), a line suited to the dependency lists in the
      // templates.
      return $"compile project(':{libraryName}')";
    }

    /// <summary> This resides inside settings.gradle file. </summary>
    public static string settingsGradleTemplate(
      string mainProjectName, IEnumerable<string> projectLibraries
    ) {
      // The main project comes first, so "app" with libraries "a" and "b" gives include ':app',
      // ':a', ':b'.
      var projects = string.Join(", ", 
        mainProjectName.Yield().Concat(projectLibraries).Select(s => $"':{s}'").ToArray());
      return $"include {projects}";
    }

    public static string buildscript(BuildScriptData d) {
      // Each extra dependency goes on its own line, indented under the fixed Android plugin
      // classpath entry.
      return $@"
buildscript {{
    repositories {{
        jcenter()
    }}

    dependencies {{
        classpath 'com.android.tools.build:gradle:1.3.1'

        {d.dependencies.mkString("\n        ")}
    }}
}}
";
    }

    /// <summary>
    /// Trimmed so it splices into productFlavors without extra blank lines. Only prod uses the
    /// given minimum SDK, while dev stays at 21.
    /// </summary>
    public static string devProdFlavors(int minSdkVersion) {
      return $@"
dev {{
  dimension 'ver'
  // dev utilizes minSDKVersion = 21 to allow the Android gradle plugin
  // to pre-dex each module and produce an APK that can be tested on
  // Android Lollipop without time consuming dex merging processes.
  minSdkVersion 21
}}
prod {{
  dimension 'ver'
  // The actual minSdkVersion for the application.
  minSdkVersion {minSdkVersion}
}}
".Trim();
    }

    public static string libTemplate(LibTemplateData d) {
      // Libraries get a buildscript with no extra classpath dependencies and a fixed minSdkVersion
      // of 14, the same minimum that mainTemplate enforces.
      return $@"{buildscript(
        new BuildScriptData(
          dependencies: ImmutableList<string>.Empty
        )
      )}{noLint}

apply plugin: 'com.android.library'

dependencies {{
    compile files('{d.unityClassesJarPath.unixString}')
    compile fileTree(dir: 'libs', include: ['*.jar'])

    {d.dependencies.mkString("\n    ")}
}}

android {{
    compileSdkVersion 23
    buildToolsVersion '23.0.2'

    defaultConfig {{
      minSdkVersion 14
      multiDexEnabled true
    }}

    sourceSets {{
      main {{
        manifest.srcFile 'AndroidManifest.xml'
        java.srcDirs = ['src']
        resources.srcDirs = ['src']
        aidl.srcDirs = ['src']
        renderscript.srcDirs = ['src']
        res.srcDirs = ['res']
        assets.srcDirs = ['assets']

        jni.srcDirs = []
        jniLibs.srcDir 'libs'
      }}
    }}

    lintOptions {{
        abortOnError false
    }}    
}}";
    }

    public static string mainTemplate(MainTemplateData d) {
      // Below 14, this throws before any text is built.
      if (d.minSdkVersion < 14) {
        throw new Exception(
          $"Gradle projects need Android SDK version of at least 14, but {d.minSdkVersion} was given!"
        );
      }
      // The closing hook sets each variant's version code to its ABI flavor code times 1000 plus
      // defaultConfig.versionCode. With versionCode 57 this gives arm 3057, x86 6057 and fat 57.
      // The hook reads the first product flavor as the ABI one, so 'abi' must stay first in
      // flavorDimensions. A missing signing property makes the script print setup instructions and
      // exit with status 1. endOfFile is appended verbatim.
      return $@"{buildscript(d.buildScript)}{noLint}

apply plugin: 'com.android.application'

dependencies {{
  compile fileTree(dir: 'libs', include: ['*.jar'])
  compile 'com.android.support:multidex:1.0.1'

  {d.dependencies.mkString("\n  ")}
}}

android {{
  compileSdkVersion 23 // Because we need isGame and other things
  buildToolsVersion '23.0.2'
  flavorDimensions 'abi', 'ver'

  defaultConfig {{
    versionCode {d.versionCode}
    multiDexEnabled true
  }}
  
  // https://code.google.com/p/analytics-issues/issues/detail?id=784
  defaultConfig.applicationId = ""{d.bundleIdentifier}""

  productFlavors {{
    // Ensures architecture specific APKs have a higher version code
    // (otherwise an x86 build would end up using the arm build, which x86 devices can run)
    fat {{
      dimension 'abi'
      ndk {{
        abiFilters 'x86', 'armeabi-v7a'
        versionCode = 0;
      }}
    }}
    arm {{
      dimension 'abi'
      ndk {{
        abiFilter 'armeabi-v7a'
        versionCode = 3;
      }}
    }}
    x86 {{
      dimension 'abi'
      ndk {{
        abiFilter 'x86'
        versionCode = 6;
      }}
    }}    
    {devProdFlavors(d.minSdkVersion)}
  }}

  signingConfigs {{
    release {{
      try {{
        storeFile file(RELEASE_STORE_FILE)
        storePassword RELEASE_STORE_PASSWORD
        keyAlias RELEASE_KEY_ALIAS
        keyPassword RELEASE_KEY_PASSWORD
      }}
      catch (MissingPropertyException e) {{
        println('Signing information missing!')
        println('Make sure the following properties are set in your ~/.gradle/gradle.properties')
        println('')
        println('RELEASE_STORE_FILE=c:/work/beltelor.keystore')
        println('RELEASE_STORE_PASSWORD=some_password')
        println('RELEASE_KEY_ALIAS=production')
        println('RELEASE_KEY_PASSWORD=some_password')
        println('')
        println('Quitting.')
        System.exit(1)
      }}
    }}
  }}

  buildTypes {{
    release {{
      signingConfig signingConfigs.release
    }}
  }}

  sourceSets {{
    main {{
      manifest.srcFile 'AndroidManifest.xml'
      java.srcDirs = ['src']
      resources.srcDirs = ['src']
      aidl.srcDirs = ['src']
      renderscript.srcDirs = ['src']
      res.srcDirs = ['res']
      assets.srcDirs = ['assets']
  
      jni.srcDirs = []
      jniLibs.srcDir 'libs'
    }}
  }}

  lintOptions {{
    abortOnError false
  }}

  dexOptions {{
    javaMaxHeapSize '4g'
  }}
}}

android.applicationVariants.all {{ variant ->
  // Ugly hard coded flavorDimensions position
  // If you have more than one flavorDimension, make sure to target the position for 'abi'
  def abiVersion = variant.productFlavors.get(0).versionCode

  variant.mergedFlavor.versionCode = abiVersion * 1000 + android.defaultConfig.versionCode
}}

{d.endOfFile}";
    }
  }
}
