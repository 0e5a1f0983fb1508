/*
 * Tests the build tools that handle app parts and produce Gradle and Google Play output. Each
 * instance works in its own temporary directory. In it, part writes one folder per part holding an
 * info JSON file that AppParts.read parses, and read returns either every error found (Left) or
 * the parts. mk builds parts in memory whose info paths sit under the same directory, so
 * AppParts.write and read round-trip through it. The rest checks resolveDependencies, conflict and
 * orphan checks, the Gradle templates, AndroidPackageType names, the publish JSON and define
 * validation.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using Assets.Configuration;
using com.beltelor.LORVARELGame.BuildTools;
using com.beltelor.LORVARELGame.BuildTools.Data;
using com.beltelor.LORVARELGame.BuildTools.Gradle;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELLib.Filesystem;
using com.beltelor.LORVARELLib.Formats.MiniJSON;
using com.beltelor.LORVARELLib.Functional;
using Xunit;
using static com.beltelor.LORVARELGame.BuildTools.AppPartType;

public class BuildToolsTests : IDisposable {
  /// <summary>
  /// CreateTempSubdirectory makes a new uniquely named directory. Dispose deletes it recursively
  /// with all the part folders.
  /// </summary>
  readonly string dir = Directory.CreateTempSubdirectory("parts").FullName;
  public void Dispose() { Directory.Delete(dir, true); }

  /// <summary>
  /// Writes the info JSON under the file name read looks for and returns the part folder's full
  /// path.
  /// </summary>
  string part(string folder, string json) {
    var d = Directory.CreateDirectory(Path.Combine(dir, folder)).FullName;
    File.WriteAllText(Path.Combine(d, AppParts.DEFAULT_INFO_FILE), json);
    return d;
  }

  /// <summary>
  /// deps and conflicts are pasted raw between the brackets, so callers pass already quoted names
  /// ("\"admob\"") or deliberately wrong values such as 3. The doubled braces are literal braces in
  /// the interpolated string.
  /// </summary>
  string info(string name, string kind, string deps = "", string conflicts = "") =>
    $"{{\"name\": \"{name}\", \"kind\": \"{kind}\", \"dependencies\": [{deps}], \"conflicts\": [{conflicts}]}}";

  /// <summary>
  /// Throws with all errors joined by newlines, so a failing test shows every message at once.
  /// </summary>
  static A right<A>(Either<ImmutableList<string>, A> e) =>
    e.fold(errs => throw new Exception(string.Join("\n", errs)), a => a);

  static ImmutableList<string> left<A>(Either<ImmutableList<string>, A> e) => e.leftOrThrow;

  /// <summary>
  /// The info path dir/&lt;type&gt;/part_info.json follows the layout write and read use. Null
  /// dependency or conflict arrays become empty lists, and no native folders are given.
  /// </summary>
  AppPart mk(AppPartType t, AppPart.Kind k, AppPartType[] deps = null, AppPartType[] conflicts = null) =>
    new AppPart(t, k, new PathStr(Path.Combine(dir, t.ToString(), "part_info.json")),
      (deps ?? new AppPartType[0]).ToImmutableList(), (conflicts ?? new AppPartType[0]).ToImmutableList(),
      ImmutableList<PathStr>.Empty);

  [Fact] public void readGivesPartsSortedByName() {
    part("b", info("google_play_services", "library"));
    var admob = part("a", info("admob", "standalone", "\"google_play_services\"", "\"vungle\""));
    // An android/lib folder containing project.properties is expected to be picked up as the
    // part's androidNative path.
    Directory.CreateDirectory(Path.Combine(admob, "android", "lib"));
    File.WriteAllText(Path.Combine(admob, "android", "lib", "project.properties"), "");

    var parts = right(AppParts.read(dir)).ToList();

    // Snake-case names in the JSON map to AppPartType values, so "google_play_services" becomes
    // GooglePlayServices and "admob" becomes AdMob.
    Assert.Equal(new[] {AdMob, GooglePlayServices}, parts.Select(p => p.type));
    Assert.Equal(AppPart.Kind.Standalone, parts[0].kind);
    Assert.Equal(new[] {GooglePlayServices}, parts[0].dependencyNames);
    Assert.Equal(new[] {Vungle}, parts[0].conflictsWith);
    Assert.Equal(Path.Combine(admob, "android", "lib"), (string) parts[0].androidNative.Single());
    // The define is built from the name: "google_play_services" gives "PART_GOOGLE_PLAY_SERVICES".
    Assert.Equal("PART_GOOGLE_PLAY_SERVICES", parts[1].define);
  }

  [Fact] public void readCollectsEveryErrorOfEveryPart() {
    // Part a has an unknown name, an unknown kind, an unknown dependency 'missing' ('admob' is
    // known) and the number 3 as a conflict (a cast error from Int64). Part b has a string for
    // dependencies and no conflicts list. Those six errors from both parts must all be reported.
    part("a", info("nope", "odd", "\"admob\", \"missing\"", "3"));
    part("b", "{\"name\": \"admob\", \"kind\": \"library\", \"dependencies\": \"x\"}");

    var errs = left(AppParts.read(dir));

    Assert.Equal(6, errs.Count);
    Assert.Contains(errs, e => e.Contains("Unknown part name 'nope'"));
    Assert.Contains(errs, e => e.Contains("Unknown part name 'missing'"));
    Assert.Contains(errs, e => e.Contains("Unknown app part kind: 'odd'"));
    Assert.Contains(errs, e => e.Contains("Can't cast System.Int64 to System.String"));
    Assert.Contains(errs, e => e.Contains("'dependencies' cannot cast"));
    // Each error is prefixed with the path of the info file it came from.
    Assert.Contains(errs, e => e.StartsWith(Path.Combine(dir, "b", "part_info.json")) && e.Contains("'conflicts' is missing"));
    // Outside strict mode a missing list is empty.
    Directory.Delete(Path.Combine(dir, "a"), true);
    // With part a removed and b rewritten without lists, only strict mode's missing-list errors
    // would remain.
    part("b", "{\"name\": \"admob\", \"kind\": \"library\"}");
    Assert.Empty(right(AppParts.read(dir, strictMode: false)).Single().conflictsWith);
  }

  [Fact] public void resolveDependenciesGivesTheClosureOfEnabledParts() {
    var all = new[] {
      mk(AdMob, AppPart.Kind.Standalone, new[] {GooglePlayServices}),
      mk(GooglePlayServices, AppPart.Kind.Library, new[] {Firebase}),
      mk(Firebase, AppPart.Kind.Library, new[] {GooglePlayServices}),
      mk(Vungle, AppPart.Kind.Standalone)
    };
    // AdMob pulls in GooglePlayServices, which pulls in Firebase, which points back at
    // GooglePlayServices, so the closure must stop on the cycle. Vungle is not pulled in. The
    // result is sorted by name because its order is not asserted.
    var resolved = right(AppParts.resolveDependencies(all, new[] {AdMob}));
    Assert.Equal(new[] {AdMob, Firebase, GooglePlayServices}, resolved.Select(p => p.type).OrderBy(t => t.ToString()));

    // A missing requested part, or a missing dependency of one (Kidoz needs Batch), each give a
    // single error naming it.
    Assert.Contains("Can't find part MoPub", left(AppParts.resolveDependencies(all, new[] {MoPub})).Single());
    var broken = all.Append(mk(Kidoz, AppPart.Kind.Standalone, new[] {AppPartType.Batch}));
    Assert.Contains("Can't find part Batch", left(AppParts.resolveDependencies(broken, new[] {Kidoz})).Single());
  }

  [Fact] public void conflictsAmongGivenPartsAndOrphanLibraries() {
    var admob = mk(AdMob, AppPart.Kind.Standalone, new[] {GooglePlayServices}, new[] {Vungle, MoPub});
    var parts = new List<AppPart> {
      admob, mk(Vungle, AppPart.Kind.Standalone), mk(GooglePlayServices, AppPart.Kind.Library), mk(Firebase, AppPart.Kind.Library)
    };
    // AdMob conflicts with Vungle and MoPub, but only Vungle is present, so one conflict is
    // reported. Dropping AdMob leaves none.
    Assert.Equal("AdMob -> Vungle", AppParts.checkForConflicts(parts).asString);
    Assert.Equal("no conflicts", AppParts.checkForConflicts(parts.Skip(1).ToList()).asString);
    // Firebase is a library nothing depends on, so it is an orphan. GooglePlayServices is kept
    // because AdMob depends on it.
    Assert.Equal(new[] {Firebase}, AppParts.filterOrphans(parts).Select(p => p.type));
  }

  [Fact] public void writtenPartsReadBackTheSame() {
    var parts = new[] {
      mk(AdMob, AppPart.Kind.Standalone, new[] {GooglePlayServices, LORVARELGameAds}, new[] {Vungle}),
      mk(GooglePlayServices, AppPart.Kind.Library),
      mk(LORVARELGameAds, AppPart.Kind.Required)
    };
    // write expects each part's folder to exist, so the folders are made first.
    foreach (var p in parts) Directory.CreateDirectory(p.infoFilePath.dirname);

    AppParts.write(parts);

    // Parts are compared through ToString, in read's name order, which matches the order given
    // here.
    Assert.Equal(parts.Select(p => p.ToString()), right(AppParts.read(dir)).Select(p => p.ToString()));
  }

  [Fact] public void gradleText() {
    Assert.Equal("include ':app', ':ads', ':iap'", GradleTemplates.settingsGradleTemplate("app", new[] {"ads", "iap"}));
    Assert.Contains("android.useDeprecatedNdk=true", GradleTemplates.projectGradleProperties);
    var lib = GradleTemplates.libTemplate(new GradleTemplates.LibTemplateData(
      new PathStr(@"C:\unity\classes.jar"), ImmutableList.Create("ads".asLibraryDependency())
    ));
    // Backslashes in the jar path come out as forward slashes in the Gradle text.
    Assert.Contains("compile files('C:/unity/classes.jar')", lib);
    Assert.Contains("compile project(':ads')", lib);
    Assert.Contains("apply plugin: 'com.android.library'", lib);

    // By the asserts below, 16 is the minimum SDK and 42 the version code, and the trailing text
    // ends the output.
    var main = GradleTemplates.mainTemplate(new GradleTemplates.MainTemplateData(
      16, 42, new GradleTemplates.BuildScriptData(ImmutableList.Create("classpath 'x:y:1'")), "com.example.game",
      ImmutableList.Create("compile project(':ads')"), "// end"
    ));
    Assert.Contains("versionCode 42", main);
    Assert.Contains("defaultConfig.applicationId = \"com.example.game\"", main);
    Assert.Contains("minSdkVersion 16", main);
    Assert.Contains("classpath 'x:y:1'", main);
    Assert.EndsWith("// end", main);
    // The same call with 13 as its first argument throws.
    Assert.Throws<Exception>(() => GradleTemplates.mainTemplate(new GradleTemplates.MainTemplateData(
      13, 1, new GradleTemplates.BuildScriptData(ImmutableList<string>.Empty), "a", ImmutableList<string>.Empty, ""
    )));

    Assert.Equal("assembleArmProdRelease", AndroidPackageType.ARM.gradleBuildCommand());
    Assert.Equal("assembleFatProdRelease", AndroidPackageType.FAT.gradleBuildCommand());
    Assert.Equal("Game-x86-prod-release.apk", AndroidPackageType.X86.apkName("Game"));
    // 9 is not a defined AndroidPackageType value, so toGradleArch throws ArgumentException.
    Assert.Throws<ArgumentException>(() => ((AndroidPackageType) 9).toGradleArch());
  }

  [Fact] public void googlePlayPublishJson() {
    var iap = new IAP {
      androidSku = "coins_1", priceEuroCents = 199,
      defaultLanguageListing = new IAPListing {title = "100 \"coins\"", description = ""}
    };
    // MiniJSON reads integers back as long, which is why the asserts below compare with 7L and
    // 199L.
    var json = GooglePlay.publishInfoJson(new List<string> {"a.apk"}, "Game", "com.example.game", 7, new[] {iap});

    var d = (Dictionary<string, object>) Json.Deserialize(json);
    Assert.Equal("com.example.game", d["package_name"]);
    Assert.Equal(7L, d["bundle_version"]);
    Assert.Equal(new object[] {"a.apk"}, (List<object>) d["apks"]);
    var i = (Dictionary<string, object>) ((List<object>) d["iaps"]).Single();
    Assert.Equal("coins_1", i["sku"]);
    var price = (Dictionary<string, object>) i["price"];
    Assert.Equal(199L, price["cents"]);
    Assert.Equal("EUR", price["currency"]);
    var listing = (Dictionary<string, object>) i["listing"];
    Assert.Equal("100 \"coins\"", listing["title"]);
    // An empty description is written as a single space, while quotes in the title survive
    // escaping.
    Assert.Equal(" ", listing["description"]);
  }

  [Fact] public void definesThatNoGameDefineNamesAreDisabled() {
    var defines = new[] {
      new DefineInfo {define = GameDefine.ALL_CONTENT_UNLOCKED}, new DefineInfo {define = (GameDefine) 42}
    };
    // onValidate sets active to true for a defined GameDefine and false for the undefined 42. The
    // null array on the next lines must not throw.
    defines.onValidate();
    Assert.Equal(new[] {true, false}, defines.Select(d => d.active));
    ((DefineInfo[]) null).onValidate();
  }
}
