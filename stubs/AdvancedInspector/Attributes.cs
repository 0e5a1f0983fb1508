// Stands in for the AdvancedInspector plugin: inspector-only attributes and its float range.
using System;

namespace AdvancedInspector {
  [AttributeUsage(AttributeTargets.Class)]
  public class AdvancedInspectorAttribute : Attribute {
    public AdvancedInspectorAttribute(bool inspectDefaultItems) { }
  }

  public class InspectAttribute : Attribute {
    public InspectAttribute(string condition) { }
  }

  public class RangeValueAttribute : Attribute {
    public RangeValueAttribute(float min, float max) { }
  }

  public class DescriptorAttribute : Attribute {
    public DescriptorAttribute(string name, string description) { }
  }

  [Serializable]
  public struct RangeFloat {
    public float min;
    public float max;
  }
}
