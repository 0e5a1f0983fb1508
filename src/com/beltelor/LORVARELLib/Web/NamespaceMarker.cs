// The game imports this namespace but uses nothing from it; the marker only makes it exist.
namespace com.beltelor.LORVARELLib.Web { static class NamespaceMarker { } }
