namespace com.beltelor.LORVARELGame.Configuration {
  // Keeps the namespace, imported by the build tools, alive until its own types are written; drop it then.
  static class NamespaceMarker {}
}
