/*
 * Reads typed values out of a MiniJSON object tree. parseJson wraps the root object; each getter
 * looks up a key, possibly dotted into nested objects, and turns the node into a value with a
 * small parser. get methods throw KeyNotFoundException for a missing key and FormatException for a
 * wrong type, naming the full path; opt methods give None in both cases. Sub-configs keep their
 * scope so messages show paths from the root.
 */
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Formats.MiniJSON;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Configuration {
  /// <summary>IConfig over the objects that MiniJSON gives.</summary>
  public class Config : IConfig {
    public delegate Option<A> Parser<A>(object node);

    public static readonly Parser<string> stringParser = n => F.opt(n as string);
    /// <summary>
    /// Integer nodes are accepted only as long, and each parser takes them only within its target
    /// range, so 5000000000 fails as int and -1 as uint.
    /// </summary>
    public static readonly Parser<uint> uintParser =
      n => n is long l && l >= 0 && l <= uint.MaxValue ? F.some((uint) l) : F.none<uint>();
    static readonly Parser<int> intParser =
      n => n is long l && l >= int.MinValue && l <= int.MaxValue ? F.some((int) l) : F.none<int>();
    static readonly Parser<long> longParser = n => n is long l ? F.some(l) : F.none<long>();
    /// <summary>
    /// Accepts a whole number too, so 3 reads as 3f, and narrows doubles to float.
    /// </summary>
    static readonly Parser<float> floatParser =
      n => n is double d ? F.some((float) d) : n is long l ? F.some((float) l) : F.none<float>();
    static readonly Parser<bool> boolParser = n => n is bool b ? F.some(b) : F.none<bool>();

    /// <summary>Where a config was fetched from, and the form of it that is safe to report.</summary>
    public struct Urls {
      public readonly Uri fetchUrl, reportUrl;

      public Urls(Uri fetchUrl, Uri reportUrl) {
        this.fetchUrl = fetchUrl;
        this.reportUrl = reportUrl;
      }

      public override string ToString() { return $"Urls[fetch: {fetchUrl}, report: {reportUrl}]"; }
    }

    public class ParsingError {
      public readonly string message, json;

      public ParsingError(string message, string json) {
        this.message = message;
        this.json = json;
      }

      public override string ToString() { return $"ParsingError[{message}, json: {json}]"; }
    }

    /// <summary>The text must hold a JSON object.</summary>
    public static Either<ParsingError, IConfig> parseJson(string json) {
      // Anything that doesn't yield an object, such as "[1,2]", is rejected.
      var root = Json.Deserialize(json) as Dictionary<string, object>;
      return root == null
        ? Either<ParsingError, IConfig>.Left(new ParsingError("not a JSON object", json))
        : Either<ParsingError, IConfig>.Right(new Config(root, ""));
    }

    readonly Dictionary<string, object> root;
    readonly string scope;

    Config(Dictionary<string, object> root, string scope) {
      this.root = root;
      this.scope = scope;
    }

    /// <summary>
    /// The root has an empty scope; in scope "a.b" the key "c" is reported as "a.b.c".
    /// </summary>
    string path(string key) { return scope == "" ? key : scope + "." + key; }

    Parser<IConfig> subConfigParser(string key) {
      // The child's scope extends the parent's, e.g. key "items" in scope "shop" gives scope
      // "shop.items".
      return n => n is Dictionary<string, object> d ? F.some<IConfig>(new Config(d, path(key))) : F.none<IConfig>();
    }

    bool tryLookup(string key, out object node) {
      node = root;
      // A dotted key walks nested objects: "a.b" is root["a"]["b"]; it fails if a part is missing
      // or a step isn't an object.
      foreach (var part in key.Split('.')) {
        if (!(node is Dictionary<string, object> dict) || !dict.TryGetValue(part, out node)) return false;
      }
      return true;
    }

    public object getObject(string key) {
      object node;
      if (!tryLookup(key, out node)) throw new KeyNotFoundException($"Config key '{path(key)}' is missing");
      return node;
    }

    A get<A>(string key, Parser<A> parser) {
      var node = getObject(key);
      // The option yields at most one value; when it yields none the node has the wrong type.
      foreach (var a in parser(node)) return a;
      throw new FormatException($"Config key '{path(key)}': can't read {Json.Serialize(node)} as {typeof(A).Name}");
    }

    Option<A> opt<A>(string key, Parser<A> parser) {
      object node;
      // A present key whose node has the wrong type also gives None, not an error.
      return tryLookup(key, out node) ? parser(node) : Option<A>.None;
    }

    public IConfig getSubConfig(string key) { return get(key, subConfigParser(key)); }
    public Option<IConfig> optSubConfig(string key) { return opt(key, subConfigParser(key)); }
    public IEnumerable<IConfig> getSubConfigList(string key) { return getList(key, subConfigParser(key)); }

    public string getString(string key) { return get(key, stringParser); }
    public Option<string> optString(string key) { return opt(key, stringParser); }
    public int getInt(string key) { return get(key, intParser); }
    public Option<int> optInt(string key) { return opt(key, intParser); }
    public uint getUInt(string key) { return get(key, uintParser); }
    public long getLong(string key) { return get(key, longParser); }
    public float getFloat(string key) { return get(key, floatParser); }
    public Option<float> optFloat(string key) { return opt(key, floatParser); }
    public bool getBool(string key) { return get(key, boolParser); }
    public Option<bool> optBool(string key) { return opt(key, boolParser); }

    /// <summary>A sub-config {"from": x, "to": y}.</summary>
    public FRange getFRange(string key) {
      var cfg = getSubConfig(key);
      // Both ends are read as floats and kept in the given order; from is not checked against to.
      return new FRange(cfg.getFloat("from"), cfg.getFloat("to"));
    }

    /// <summary>A sub-config {"width": w, "height": h}.</summary>
    public Size getSize(string key) {
      var cfg = getSubConfig(key);
      return new Size(cfg.getInt("width"), cfg.getInt("height"));
    }

    public IEnumerable<A> getList<A>(string key, Parser<A> parser) {
      // The key must hold a JSON array; one bad element fails the whole list, naming its index,
      // e.g. "items[2]".
      var list = get(key, n => F.opt(n as List<object>));
      var result = new List<A>(list.Count);
      for (var idx = 0; idx < list.Count; idx++) {
        var parsed = parser(list[idx]);
        if (parsed.isEmpty) throw new FormatException(
          $"Config key '{path(key)}[{idx}]': can't read {Json.Serialize(list[idx])} as {typeof(A).Name}"
        );
        result.Add(parsed.get);
      }
      return result;
    }

    /// <summary>
    /// Prints the scope and this sub-tree serialized back to JSON.
    /// </summary>
    public override string ToString() { return $"Config({scope}): {Json.Serialize(root)}"; }
  }
}
