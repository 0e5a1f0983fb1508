/*
 * Builds analytics events that meet Firebase's limits before they are sent. Parameter values are
 * strings, longs or doubles; param helps make them, optionally cutting long strings. Only the
 * factory a can create an event, and it checks the name, the parameter count, each parameter name
 * and each string's length, returning every error found or the event.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;

using Param = com.beltelor.LORVARELLib.Functional.OneOf<string, long, double>;

namespace com.beltelor.LORVARELLib.Android.Bindings.Firebase.Analytics {
  /// <summary>An event that keeps Firebase's limits on names, parameter count and value length.</summary>
  public class FirebaseEvent {
    public const int MAX_NAME_LENGTH = 40, MAX_PARAMS = 25, MAX_STRING_VALUE_LENGTH = 100;
    static readonly Regex nameRegex = new Regex("^[A-Za-z][A-Za-z0-9_]*$");
    static readonly string[] reservedPrefixes = {"firebase_", "google_", "ga_"};

    public enum Trim { None, Right }

    public readonly string name;
    public readonly IDictionary<string, Param> parameters;

    FirebaseEvent(string name, IDictionary<string, Param> parameters) {
      this.name = name;
      this.parameters = parameters;
    }

    public static Dictionary<string, Param> createEmptyParams() { return new Dictionary<string, Param>(); }

    /// <summary>Trim.Right cuts a value that is too long at the end.</summary>
    public static Param param(string value, Trim trim = Trim.None) {
      // With Trim.Right a 120-character value keeps its first 100; with Trim.None it is kept whole
      // and a later rejects it.
      return new Param(trim == Trim.Right ? value.trimTo(MAX_STRING_VALUE_LENGTH) : value);
    }

    public static Param param(long value) { return new Param(value); }

    public static Either<IEnumerable<string>, FirebaseEvent> a(string name, IDictionary<string, Param> parameters) {
      // Errors pile up rather than stopping at the first, so one Left lists all problems.
      var errors = nameErrors("event name", name).ToList();
      if (parameters.Count > MAX_PARAMS) errors.Add($"{parameters.Count} params, at most {MAX_PARAMS} allowed");
      foreach (var kv in parameters) {
        errors.AddRange(nameErrors("param name", kv.Key));
        // Only string values have a length limit.
        var tooLong = kv.Value.fold(s => s.Length > MAX_STRING_VALUE_LENGTH, _ => false, _ => false);
        if (tooLong) errors.Add($"param '{kv.Key}' value is longer than {MAX_STRING_VALUE_LENGTH}");
      }
      return errors.Count == 0
        ? Either<IEnumerable<string>, FirebaseEvent>.Right(new FirebaseEvent(name, parameters))
        : Either<IEnumerable<string>, FirebaseEvent>.Left(errors);
    }

    static IEnumerable<string> nameErrors(string what, string s) {
      // A name can break several rules at once and gets one message for each; "ga_x" passes the
      // pattern but still hits the reserved prefix.
      if (s.Length > MAX_NAME_LENGTH) yield return $"{what} '{s}' is longer than {MAX_NAME_LENGTH}";
      if (!nameRegex.IsMatch(s)) yield return $"{what} '{s}' must be a letter and then letters, digits or '_'";
      if (reservedPrefixes.Any(s.StartsWith)) yield return $"{what} '{s}' has a reserved prefix";
    }

    public override string ToString() {
      return $"FirebaseEvent[{name}, {parameters.Select(kv => kv.Key + "=" + kv.Value).mkString(", ")}]";
    }
  }
}
