using System.IO;

namespace com.beltelor.LORVARELLib.Filesystem {
  /// <summary>A file system path.</summary>
  public struct PathStr {
    public readonly string path;

    public PathStr(string path) { this.path = path; }

    public static PathStr operator /(PathStr p, string child) { return new PathStr(Path.Combine(p.path, child)); }
    public static implicit operator string(PathStr p) { return p.path; }

    public PathStr dirname => new PathStr(Path.GetDirectoryName(path));
    public string unixString => path.Replace('\\', '/');

    public override string ToString() { return path; }
  }
}
