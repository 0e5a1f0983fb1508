using System;

namespace com.beltelor.LORVARELLib.Components {
  /// <summary>A scene named in a serialized field, to be loaded by name at run time.</summary>
  [Serializable]
  public class RuntimeSceneRef {
    public string sceneName;
  }
}
