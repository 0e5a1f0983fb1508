/*
 * Thin helpers over Unity's Java bridge: they make Java classes, objects and intents, call static
 * and instance methods, and let C# classes implement Java interfaces through JavaProxy.
 */
using UnityEngine;

namespace com.beltelor.LORVARELLib.Android {
  public static class Droid {
    public static AndroidJavaClass javaClass(string className) { return new AndroidJavaClass(className); }

    public static AndroidJavaObject javaObject(string className, params object[] args) {
      return new AndroidJavaObject(className, args);
    }

    /// <summary>
    /// Makes an Intent with only its action set.
    /// </summary>
    public static AndroidJavaObject intent(string action) { return javaObject("android.content.Intent", action); }

    /// <summary>Calls a static Java method that returns an object.</summary>
    public static AndroidJavaObject csjo(AndroidJavaClass klass, string staticMethod, params object[] args) {
      return klass.CallStatic<AndroidJavaObject>(staticMethod, args);
    }

    /// <summary>
    /// Extension shorthand for Call with a result type, used by the bindings as
    /// java.c&lt;T&gt;(name).
    /// </summary>
    public static A c<A>(this AndroidJavaObject obj, string methodName, params object[] args) {
      return obj.Call<A>(methodName, args);
    }
  }

  /// <summary>A C# implementation of the named Java interface.</summary>
  public class JavaProxy : AndroidJavaProxy {
    public JavaProxy(string javaInterface) : base(javaInterface) {}
  }
}
