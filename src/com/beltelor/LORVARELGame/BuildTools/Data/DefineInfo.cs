/*
 * Holds serializable build define entries, each a game define with an active flag and a build
 * suffix, and checks arrays of them against the names of the GameDefine enum. Validation goes
 * through the restricted-names helpers: an entry whose name is not an enum value gets switched off
 * through _enabled instead of being removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Configuration;
using UnityEngine.Assertions;
using AdvancedInspector;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;

namespace com.beltelor.LORVARELGame.BuildTools.Data {
  [Serializable]
  public class DefineInfo : RestrictedNames, HasName, HasEnabled {
    public GameDefine define;
    [Descriptor("Active?", "Does build script look at this element?")]
    public bool active = true;
    public string buildSuffix = "";

    public string _name => define.ToString();

    public bool _enabled {
      get { return active; }
      set { active = value; }
    }

    public GameDefine _define => define;
    
    /// <summary>
    /// Uses the enum value's name as the define string, carrying the suffix along unchanged.
    /// </summary>
    public Define toDefine => new Define(define.ToString(), buildSuffix);
  }

  public struct Define {
    public readonly string define;
    public readonly string buildSuffix;

    public Define(string define, string buildSuffix) {
      this.define = define;
      this.buildSuffix = buildSuffix;
    }
  }

  public static class DefineInfoExts {
    public static IEnumerable<string> availEnumStrings { get {
      return EnumUtils.GetValues<GameDefine>().Select(v => v.ToString());
    }}

    /// <summary>
    /// A null array is left alone. Otherwise, entries whose names fall outside the enum get active
    /// set to false.
    /// </summary>
    public static void onValidate(this DefineInfo[] defines) {
      if (defines == null) return;
      defines.validateRestrictedNames(availEnumStrings.ToList());
    }
  }
}
