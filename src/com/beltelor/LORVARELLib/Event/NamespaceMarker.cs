// The game imports this namespace but uses nothing from it; the marker only makes it exist.
namespace com.beltelor.LORVARELLib.Event { static class NamespaceMarker { } }
