/*
 * Runs an action on a valid value, or writes every validation error in a single Unity error log.
 */
using System.Collections.Immutable;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEditor;
using UnityEngine;

namespace com.beltelor.LORVARELGame.BuildTools.Data {
  public static class ValidationExts {
    public static void validateAndDo<A>(
      this Either<ImmutableList<string>, A> validation, string name, Act<A> onSuccess
    ) {
      validation.voidFold(
        errs => {
          // The name completes the title, so "building" gives "Errors while building!", followed
          // by a blank line and the error list.
          var title = $"Errors while {name}!";
          var errorList = errs.mkString("\n- ", "- ");
          Debug.LogError($"{title}\n\n{errorList}");
        },
        onSuccess
      );
    }
  }
}
