/*
 * Returns every value of enum A, in the order Enum.GetValues gives them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.beltelor.LORVARELLib.Utilities {
  public static class EnumUtils {
    public static IEnumerable<A> GetValues<A>() { return Enum.GetValues(typeof(A)).Cast<A>(); }
  }
}
