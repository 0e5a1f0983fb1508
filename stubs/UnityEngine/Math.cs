// Stands in for Unity's math types: Vector2, Vector3, Quaternion, Color, Rect, LayerMask, Mathf and Random.
using System;

namespace UnityEngine {
  [Serializable]
  public struct Vector2 {
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }

    public static Vector2 zero { get { return new Vector2(0, 0); } }
    public static Vector2 one { get { return new Vector2(1, 1); } }
    public float sqrMagnitude { get { return x * x + y * y; } }
    public float magnitude { get { return (float) Math.Sqrt(sqrMagnitude); } }
    public static float Dot(Vector2 a, Vector2 b) { return a.x * b.x + a.y * b.y; }

    public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
    public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
    public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
    public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
    public static bool operator ==(Vector2 a, Vector2 b) { return (a - b).sqrMagnitude < 1e-10f; }
    public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
    public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
    public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
    public override bool Equals(object o) { return o is Vector2 v && x == v.x && y == v.y; }
    public override int GetHashCode() { return HashCode.Combine(x, y); }
    public override string ToString() { return $"({x:F2}, {y:F2})"; }
  }

  [Serializable]
  public struct Vector3 {
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public Vector3(float x, float y) : this(x, y, 0) { }

    public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
    public static Vector3 one { get { return new Vector3(1, 1, 1); } }
    public static Vector3 up { get { return new Vector3(0, 1, 0); } }
    public float sqrMagnitude { get { return x * x + y * y + z * z; } }
    public float magnitude { get { return (float) Math.Sqrt(sqrMagnitude); } }
    public Vector3 normalized { get { var m = magnitude; return m > 1e-5f ? this / m : zero; } }

    public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
    public static Vector3 Cross(Vector3 a, Vector3 b) {
      return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    }

    public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
    public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
    public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 1e-10f; }
    public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
    public override bool Equals(object o) { return o is Vector3 v && x == v.x && y == v.y && z == v.z; }
    public override int GetHashCode() { return HashCode.Combine(x, y, z); }
    public override string ToString() { return $"({x:F2}, {y:F2}, {z:F2})"; }
  }

  [Serializable]
  public struct Quaternion {
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

    public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

    public static Quaternion AngleAxis(float angle, Vector3 axis) {
      var n = axis.normalized;
      var h = angle * Mathf.Deg2Rad / 2;
      var s = (float) Math.Sin(h);
      return new Quaternion(n.x * s, n.y * s, n.z * s, (float) Math.Cos(h));
    }

    // Unity's order: z, then x, then y.
    public static Quaternion Euler(float x, float y, float z) {
      return AngleAxis(y, Vector3.up) * AngleAxis(x, new Vector3(1, 0, 0)) * AngleAxis(z, new Vector3(0, 0, 1));
    }

    public static Quaternion Euler(Vector3 e) { return Euler(e.x, e.y, e.z); }

    public Vector3 eulerAngles {
      get {
        var sx = Mathf.Clamp(2 * (w * x - y * z), -1f, 1f);
        var ex = (float) Math.Asin(sx);
        var ey = (float) Math.Atan2(2 * (w * y + x * z), 1 - 2 * (x * x + y * y));
        var ez = (float) Math.Atan2(2 * (w * z + x * y), 1 - 2 * (x * x + z * z));
        return new Vector3(deg(ex), deg(ey), deg(ez));
      }
    }

    static float deg(float rad) {
      var d = rad * Mathf.Rad2Deg % 360;
      if (d < 0) d += 360;
      return Math.Abs(d) < 1e-3f || Math.Abs(d - 360) < 1e-3f ? 0 : d;
    }

    public static Quaternion Inverse(Quaternion q) {
      var n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
      return n == 0 ? identity : new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
    }

    public static Quaternion LookRotation(Vector3 forward) {
      var f = forward.normalized;
      // A zero forward vector silently gives identity here; Unity also logs that the look rotation
      // viewing vector is zero.
      if (f == Vector3.zero) return identity;
      var r = Vector3.Cross(Vector3.up, f).normalized;
      if (r == Vector3.zero) r = new Vector3(1, 0, 0);
      var u = Vector3.Cross(f, r);
      float m00 = r.x, m11 = u.y, m22 = f.z, tr = m00 + m11 + m22;
      if (tr > 0) {
        var s = (float) Math.Sqrt(tr + 1) * 2;
        return new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, s / 4);
      }
      if (m00 > m11 && m00 > m22) {
        var s = (float) Math.Sqrt(1 + m00 - m11 - m22) * 2;
        return new Quaternion(s / 4, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
      }
      if (m11 > m22) {
        var s = (float) Math.Sqrt(1 + m11 - m00 - m22) * 2;
        return new Quaternion((u.x + r.y) / s, s / 4, (f.y + u.z) / s, (f.x - r.z) / s);
      }
      var s2 = (float) Math.Sqrt(1 + m22 - m00 - m11) * 2;
      return new Quaternion((f.x + r.z) / s2, (f.y + u.z) / s2, s2 / 4, (r.y - u.x) / s2);
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) {
      return new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
        a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    }

    public static Vector3 operator *(Quaternion q, Vector3 v) {
      var u = new Vector3(q.x, q.y, q.z);
      var t = Vector3.Cross(u, v) * 2;
      return v + t * q.w + Vector3.Cross(u, t);
    }

    /// <summary>
    /// Prints the Euler angles in degrees; Unity's Quaternion.ToString prints the four components
    /// x, y, z and w.
    /// </summary>
    public override string ToString() { return eulerAngles.ToString(); }
  }

  [Serializable]
  public struct Color {
    public float r, g, b, a;
    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public Color(float r, float g, float b) : this(r, g, b, 1) { }

    public static Color white { get { return new Color(1, 1, 1); } }
    public static Color red { get { return new Color(1, 0, 0); } }
    public static Color green { get { return new Color(0, 1, 0); } }

    public static Color Lerp(Color a, Color b, float t) {
      t = Mathf.Clamp01(t);
      return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }

    public override string ToString() { return $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})"; }
  }

  [Serializable]
  public struct Rect {
    public float x, y, width, height;
    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    public float xMin { get { return x; } }
    public float yMin { get { return y; } }
    public override string ToString() { return $"(x:{x:F2}, y:{y:F2}, width:{width:F2}, height:{height:F2})"; }
  }

  [Serializable]
  public struct LayerMask {
    public int value { get; set; }
    public static implicit operator int(LayerMask m) { return m.value; }
    public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
  }

  public static class Mathf {
    public const float PI = (float) Math.PI;
    public const float Deg2Rad = PI / 180;
    public const float Rad2Deg = 180 / PI;

    public static float Abs(float f) { return Math.Abs(f); }
    public static int Abs(int i) { return Math.Abs(i); }
    public static float Max(float a, float b) { return Math.Max(a, b); }
    public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
    public static int Clamp(int v, int min, int max) { return v < min ? min : v > max ? max : v; }
    public static float Clamp01(float v) { return Clamp(v, 0f, 1f); }
    public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
    public static float InverseLerp(float a, float b, float v) { return a == b ? 0 : Clamp01((v - a) / (b - a)); }
    public static float Sin(float f) { return (float) Math.Sin(f); }
    public static float Cos(float f) { return (float) Math.Cos(f); }
    public static float Atan2(float y, float x) { return (float) Math.Atan2(y, x); }
    public static float DeltaAngle(float current, float target) {
      var d = (target - current) % 360;
      return d > 180 ? d - 360 : d <= -180 ? d + 360 : d;
    }
    public static int RoundToInt(float f) { return (int) Math.Round(f); }
    public static int CeilToInt(float f) { return (int) Math.Ceiling(f); }
    public static int FloorToInt(float f) { return (int) Math.Floor(f); }
  }

  public static class Random {
    static readonly System.Random rng = new System.Random();
    /// <summary>
    /// NextDouble never reaches 1, so value lies in [0, 1) and Range(float) never returns max; in
    /// Unity both bounds are inclusive.
    /// </summary>
    public static float value { get { return (float) rng.NextDouble(); } }
    public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
    public static float Range(float min, float max) { return min + (float) rng.NextDouble() * (max - min); }
  }
}
