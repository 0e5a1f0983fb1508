using System.Collections.Generic;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Configuration {
  /// <summary>
  /// A JSON object read by dotted paths ("ads.enabled-when"). get* throws when the key is missing
  /// or holds another type; opt* gives None then.
  /// </summary>
  public interface IConfig {
    IConfig getSubConfig(string key);
    Option<IConfig> optSubConfig(string key);
    IEnumerable<IConfig> getSubConfigList(string key);

    string getString(string key);
    Option<string> optString(string key);
    int getInt(string key);
    Option<int> optInt(string key);
    uint getUInt(string key);
    long getLong(string key);
    float getFloat(string key);
    Option<float> optFloat(string key);
    bool getBool(string key);
    Option<bool> optBool(string key);
    FRange getFRange(string key);
    Size getSize(string key);
    object getObject(string key);

    IEnumerable<A> getList<A>(string key, Config.Parser<A> parser);
  }

  public struct Size {
    public readonly int width, height;

    public Size(int width, int height) {
      this.width = width;
      this.height = height;
    }

    public override string ToString() { return $"{width}x{height}"; }
  }
}
