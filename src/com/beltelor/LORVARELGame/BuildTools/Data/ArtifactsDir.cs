/*
 * Wraps a directory path in a distinct type for artifacts output, which prints as
 * ArtifactsDir(path).
 */
using com.beltelor.LORVARELLib.Filesystem;

namespace com.beltelor.LORVARELGame.BuildTools.Data {
  public struct ArtifactsDir {
    public readonly PathStr dir;

    public ArtifactsDir(PathStr dir) {
      this.dir = dir;
    }

    public override string ToString() {
      return $"{nameof(ArtifactsDir)}({dir})";
    }
  }
}
