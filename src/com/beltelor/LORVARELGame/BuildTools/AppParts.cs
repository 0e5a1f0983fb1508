/*
 * Loads build parts from JSON info files, one per subdirectory of a parts directory, and works out
 * which parts a build needs. AppPartReader turns one parsed info dictionary into an AppPart and
 * reports problems as error strings prefixed with that file's path. AppParts.read feeds each file
 * through AppPart.read and sorts the results. resolveDependencies, checkForConflicts and
 * filterOrphans then work on loaded parts, and write saves them back to their info files.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using com.beltelor.LORVARELLib;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Filesystem;
using com.beltelor.LORVARELLib.Formats.MiniJSON;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELGame.BuildTools {
  /// <summary>
  /// Holds one part's directory, info file path and parsed JSON. In strict mode every key must be
  /// present.
  /// </summary>
  struct AppPartReader {
    readonly PathStr partDir, infoFilePath;
    readonly Dictionary<string, object> json;
    readonly bool strictMode;

    public AppPartReader(
      PathStr partDir, PathStr infoFilePath, Dictionary<string, object> json, bool strictMode
    ) {
      this.partDir = partDir;
      this.infoFilePath = infoFilePath;
      this.json = json;
      this.strictMode = strictMode;
    }

    string addInfoFilePathToError(string s) { return infoFilePath + ": " + s; }

    /// <summary>
    /// Reads "name" as the part type, the "conflicts" and "dependencies" lists, and "kind". The
    /// AppPart is built only when all four reads are Right.
    /// </summary>
    public Either<ImmutableList<string>, AppPart> read() {
      var self = this;
      var type =
        readKey<string>("name")
        .flatMapRight(s => s.parseAppPartType().mapLeft(self.addInfoFilePathToError));

      var conflicts = readAppParts("conflicts");
      var dependencies = readAppParts("dependencies");
      
      // If the part has an "android" subdirectory, every directory under it holding a
      // project.properties file becomes an Android native path. Without that subdirectory the list
      // is empty.
      var androidNative = 
        (partDir/"android").mapVal(anDir => Directory.Exists(anDir).opt(anDir)).fold(
          ImmutableList<PathStr>.Empty,
          root => 
            Directory.GetFiles(root, "project.properties", SearchOption.AllDirectories)
            .Select(file => new PathStr(file).dirname).ToImmutableList()
        );

      var kind = readKey<string>("kind").flatMapRight(AppPart.readKind).mapLeft(addInfoFilePathToError);
      return 
        type.asValidation().and(dependencies).and(conflicts).and(kind)
          .mapRight(t => t.ua((type_, deps, conflicts_, kind_) => 
            new AppPart(type_, kind_, self.infoFilePath, deps, conflicts_, androidNative)
          ));
    }

    /// <summary>
    /// A missing key yields an empty list only when not in strict mode. Each element must be a
    /// string that parses as an AppPartType, and sequence merges the per-element results.
    /// </summary>
    Either<ImmutableList<string>, ImmutableList<AppPartType>> readAppParts(string key) {
      var self = this;
      return
        readKey(key, () => F.emptyList<object>())
          .asValidation()
          .flatMapRight(objList => objList.Select(o => {
            return o.cast<object>().toE<string>().flatMapRight(s => s.parseAppPartType().mapLeft(self.addInfoFilePathToError)).asValidation();
          }).sequence());
    }

    /// <summary>
    /// A missing key becomes ifMissing() only when strictMode is off and a default is given. "name"
    /// and "kind" pass no default, so a missing one is always an error.
    /// </summary>
    Either<string, A> readKey<A>(string key, Fn<A> ifMissing = null) {
      var self = this;
      return
        json.get(key).fold(
          () =>
            !self.strictMode && ifMissing != null
              ? Either<string, A>.Right(ifMissing())
              : Either<string, A>.Left(self.addInfoFilePathToError(string.Format("'{0}' is missing)!", key))),
          l => {
            try {
              // A wrong type throws InvalidCastException here, which is turned into a Left naming
              // the key and target type.
              return Either<string, A>.Right((A) l);
            } catch (Exception e) {
              return Either<string, A>.Left(self.addInfoFilePathToError(
                string.Format("'{0}' cannot cast to {1}: {2}", key, typeof(A), e)
              ));
            }
          }
        );
    }
  }

  public static class AppParts {
    public const string 
      DEFAULT_PARTS_DIR = "vendor/tlpgame/parts",
      DEFAULT_INFO_FILE = "part_info.json";

    /// <summary>
    /// A subdirectory without the info file makes File.ReadAllText throw rather than return an
    /// error.
    /// </summary>
    public static Either<ImmutableList<string>, ImmutableSortedSet<AppPart>> read(
      string partsDir = DEFAULT_PARTS_DIR, string infoFile = DEFAULT_INFO_FILE, bool strictMode = true
    ) {
      var partsE =
        Directory.GetDirectories(partsDir)
          .Select(path => new PathStr(path))
          .Select(path => {
            var infoFilePath = path / infoFile;
            var json =
              Json.Deserialize(File.ReadAllText(infoFilePath))
                .cast<object>()
                .to<Dictionary<string, object>>();
            return AppPart.read(path, infoFilePath, json, strictMode);
          })
          .sequence();

      // Parts are ordered by ordinal comparison of their type strings.
      return
        partsE.mapRight(l => l.ToImmutableSortedSet(Lambda.comparer((AppPart p1, AppPart p2) =>
          string.Compare(
            p1.type.asString(), p2.type.asString(), StringComparison.Ordinal
          ).asCmpRes()
        )));
    }

    /// <summary>
    /// Overwrites each part's info file with its current JSON.
    /// </summary>
    public static void write(IEnumerable<AppPart> parts) {
      foreach (var part in parts) File.WriteAllText(part.infoFilePath, part.toJson());
    }

    public static Either<ImmutableList<string>, ImmutableHashSet<AppPart>> resolveDependencies(
      IEnumerable<AppPart> allParts, IEnumerable<AppPartType> enabledParts
    ) {
      // ToDictionary throws if two parts share a type.
      var dict = allParts.ToDictionary(_ => _.type);
      Func<AppPartType, Either<ImmutableList<string>, AppPart>> get = type => {
        return dict.get(type).fold(
          () => string.Format("Can't find part {0} in all parts!", type).left().r<AppPart>(),
          part => part.right().l<string>()
        ).asValidation();
      };

      Fn<ImmutableHashSet<AppPart>, IEnumerable<AppPartType>, Either<ImmutableList<string>, ImmutableHashSet<AppPart>>> resolve =
        (set, nextParts) => nextParts.Select(get).sequence().mapRight(parts => set.Union(parts));

      var e = resolve(ImmutableHashSet<AppPart>.Empty, enabledParts);

      // Repeats until a pass adds no part. Example: enabled A, A depends on B, B on C gives set
      // sizes 1, 2, 3, 3, and the loop stops there. An empty enabled set stays at size 0 and never
      // loops. Any unknown type makes e a Left, which ends the loop.
      var lastIterationSize = 0;
      while (e.fold(_ => false, set => set.Count != lastIterationSize)) {
        foreach (var set in e.rightValue) {
          lastIterationSize = set.Count;
          var nextIteration = set.SelectMany(_ => _.dependencyNames);
          e = resolve(set, nextIteration);
        }
      }
      return e;
    }

    /// <summary>
    /// For each part, lists the parts in the same collection whose type it declares in
    /// conflictsWith. Declared conflicts with absent parts are dropped, and parts with no matches
    /// are left out.
    /// </summary>
    public static AppPartConflicts checkForConflicts(ICollection<AppPart> parts) {
      var conflicts = 
        ImmutableList<Tpl<AppPart, ImmutableList<AppPart>>>.Empty;
      foreach (var part in parts) {
        var thisPartConflicts = 
          part.conflictsWith.collect(type => parts.find(_ => _.type == type))
          .ToImmutableList();
        if (thisPartConflicts.nonEmpty()) 
          conflicts = conflicts.Add(F.t(part, thisPartConflicts));
      }
      return new AppPartConflicts(conflicts);
    }

    /// <summary>
    /// Returns Library-kind parts that no part in allParts lists as a dependency.
    /// </summary>
    public static IEnumerable<AppPart> filterOrphans(IList<AppPart> allParts) {
      return allParts.Where(part => part.kind == AppPart.Kind.Library && 
        !allParts.Any(p => p.dependencyNames.Contains(part.type)));
    }
  }
}
