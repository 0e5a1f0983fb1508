// Stands in for Unity's serialization and inspector attributes.
using System;

namespace UnityEngine {
  [AttributeUsage(AttributeTargets.Field)]
  public sealed class SerializeField : Attribute { }

  [AttributeUsage(AttributeTargets.Field)]
  public class HeaderAttribute : Attribute {
    public readonly string header;
    public HeaderAttribute(string header) { this.header = header; }
  }
}

namespace UnityEngine.Serialization {
  [AttributeUsage(AttributeTargets.Field)]
  public class FormerlySerializedAsAttribute : Attribute {
    public FormerlySerializedAsAttribute(string oldName) { }
  }
}

namespace UnityEngine.Assertions {
  // The namespace is imported without use.
  public static class Assert { }
}
