namespace com.beltelor.LORVARELLib.Data {
  // Named by an alias only; nothing in the tree uses its members.
  public static class Hash {}
}
