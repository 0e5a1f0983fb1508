namespace com.beltelor.LORVARELLib.Reactive.binding {
  // Keeps the namespace, imported by LVLService, alive; nothing in the tree names a type of it.
  static class NamespaceMarker {}
}
