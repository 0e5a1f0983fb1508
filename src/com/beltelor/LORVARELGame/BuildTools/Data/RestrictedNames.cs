using System;
using System.Collections.Generic;
using System.Linq;

namespace com.beltelor.LORVARELGame.BuildTools.Data {
  interface HasName {
    string _name { get; }
  }

  interface HasEnabled {
    bool _enabled { get; set; }
  }

  /// <summary>
  /// Interface for data holding classes that hold a name which
  /// should be restricted to a certain set of names. 
  /// </summary>
  interface RestrictedNames : HasName, HasEnabled {}

  static class RestrictedNamesExts {
    public static void validateRestrictedNames(
      this IEnumerable<RestrictedNames> e, ICollection<string> options
    ) {
      if (e == null) return;
      // We cant remove elements from C# arrays, so we disable them as a workaround.
      foreach (var entry in e.Where(rn => !options.Contains(rn._name))) {
        entry._enabled = false;
      }
    }
  }
}
