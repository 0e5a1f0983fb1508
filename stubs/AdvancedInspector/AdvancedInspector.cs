// Stands in for the AdvancedInspector editor plugin's attributes.
using System;

namespace AdvancedInspector {
  /// <summary>The name and help text the inspector shows for a field.</summary>
  [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
  public class DescriptorAttribute : Attribute {
    public readonly string name, description;

    public DescriptorAttribute(string name, string description) {
      this.name = name;
      this.description = description;
    }
  }
}
