// Stands in for Unity's Java bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy): calls reach the Java classes of the device stand-in, AndroidDevice.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
  public class AndroidJavaException : Exception {
    public AndroidJavaException(string message) : base(message) {}
  }

  public delegate void AndroidJavaRunnable();

  public class AndroidJavaObject : IDisposable {
    internal readonly Type klass;
    internal readonly object obj;

    internal AndroidJavaObject(Type klass, object obj) { this.klass = klass; this.obj = obj; }

    public AndroidJavaObject(string className, params object[] args) {
      klass = JavaVM.find(className);
      obj = JavaVM.construct(klass, args);
    }

    public void Call(string methodName, params object[] args) { JavaVM.invoke(klass, obj, methodName, args, typeof(void)); }
    public T Call<T>(string methodName, params object[] args) { return (T) JavaVM.invoke(klass, obj, methodName, args, typeof(T)); }
    public T CallStatic<T>(string methodName, params object[] args) { return (T) JavaVM.invoke(klass, null, methodName, args, typeof(T)); }
    public T Get<T>(string fieldName) { return (T) JavaVM.field(klass, obj, fieldName, typeof(T)); }
    public T GetStatic<T>(string fieldName) { return (T) JavaVM.field(klass, null, fieldName, typeof(T)); }

    /// <summary>
    /// Does nothing in this stub; Unity's Dispose releases the JNI reference the object holds.
    /// </summary>
    public void Dispose() {}
  }

  public class AndroidJavaClass : AndroidJavaObject {
    public AndroidJavaClass(string className) : base(JavaVM.find(className), null) {}
  }

  /// <summary>A C# object that Java calls as an implementation of javaInterface, by method name.</summary>
  public class AndroidJavaProxy {
    internal readonly string javaInterface;

    public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }

    /// <summary>
    /// Unity exposes this dispatch as a public virtual Invoke that a proxy may override. Here it is
    /// internal and always resolves by reflection over public instance methods.
    /// </summary>
    internal object invoke(string methodName, params object[] javaArgs) {
      var args = javaArgs.Select(JavaVM.toCSharp).ToArray();
      var m = GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
        .FirstOrDefault(mi => mi.Name == methodName && JavaVM.fits(mi.GetParameters(), args));
      if (m == null) throw new AndroidJavaException($"No such proxy method: {javaInterface}.{methodName}");
      return m.Invoke(this, args);
    }
  }

  /// <summary>Unity's side of JNI: finds classes, members and converts values.</summary>
  static class JavaVM {
    public static Type find(string className) {
      if (Application.platform != RuntimePlatform.Android)
        throw new AndroidJavaException("JNI: the Java bridge works only on Android");
      Type t;
      if (!AndroidDevice.classes.TryGetValue(className, out t))
        throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
      return t;
    }

    public static object construct(Type klass, object[] args) {
      var jargs = args.Select(toJava).ToArray();
      var c = klass.GetConstructors().FirstOrDefault(ci => fits(ci.GetParameters(), jargs));
      if (c == null) throw new AndroidJavaException("java.lang.NoSuchMethodError: no constructor of " + klass.Name);
      return run(() => c.Invoke(jargs));
    }

    public static object invoke(Type klass, object target, string name, object[] args, Type ret) {
      var jargs = args.Select(toJava).ToArray();
      var m = klass.GetMethods(BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance))
        .FirstOrDefault(mi => mi.Name == name && fits(mi.GetParameters(), jargs) && returns(mi.ReturnType, ret));
      if (m == null) throw new AndroidJavaException(
        $"java.lang.NoSuchMethodError: no {(target == null ? "static" : "non-static")} method with name='{name}' in {klass.Name}"
      );
      return toCSharp(run(() => m.Invoke(target, jargs)), ret);
    }

    public static object field(Type klass, object target, string name, Type ret) {
      var f = klass.GetField(name, BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance));
      if (f == null || !returns(f.FieldType, ret))
        throw new AndroidJavaException($"java.lang.NoSuchFieldError: no field with name='{name}' in {klass.Name}");
      return toCSharp(f.GetValue(target), ret);
    }

    /// <summary>Primitives must match exactly, as JNI signatures do; objects by their class.</summary>
    public static bool fits(ParameterInfo[] ps, object[] args) {
      if (ps.Length != args.Length) return false;
      for (var i = 0; i < ps.Length; i++) {
        var p = ps[i].ParameterType;
        if (args[i] == null ? p.IsValueType : args[i].GetType().IsValueType ? p != args[i].GetType() : !p.IsInstanceOfType(args[i]))
          return false;
      }
      return true;
    }

    static bool returns(Type actual, Type wanted) {
      return wanted == typeof(AndroidJavaObject)
        ? !actual.IsValueType && actual != typeof(string) && actual != typeof(void)
        : actual == wanted;
    }

    static object toJava(object a) { var jo = a as AndroidJavaObject; return jo == null ? a : jo.obj ?? jo.klass; }

    public static object toCSharp(object a) {
      return a == null || a is string || a.GetType().IsPrimitive ? a : new AndroidJavaObject(a.GetType(), a);
    }

    static object toCSharp(object a, Type ret) {
      return ret == typeof(AndroidJavaObject) && a != null ? new AndroidJavaObject(a.GetType(), a) : a;
    }

    static object run(Func<object> f) {
      try { return f(); }
      catch (TargetInvocationException e) {
        throw e.InnerException as AndroidJavaException ?? new AndroidJavaException(e.InnerException.ToString());
      }
    }
  }
}
