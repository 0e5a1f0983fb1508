using System.Globalization;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Extensions {
  public static class StringExts {
    public static string F(this string format, params object[] args) { return string.Format(format, args); }

    public static Option<string> nonEmptyOpt(this string s, bool trim = false) {
      if (s != null && trim) s = s.Trim();
      return string.IsNullOrEmpty(s) ? Option<string>.None : new Option<string>(s);
    }

    public static string trimTo(this string s, int length) {
      return s.Length > length ? s.Substring(0, length) : s;
    }

    public static Either<string, int> parseInt(this string s) {
      int i;
      return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)
        ? Either<string, int>.Right(i) : Either<string, int>.Left($"Can't parse '{s}' as int");
    }

    public static Either<string, long> parseLong(this string s) {
      long l;
      return long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out l)
        ? Either<string, long>.Right(l) : Either<string, long>.Left($"Can't parse '{s}' as long");
    }
  }
}
