/*
 * Typed values over Unity's PlayerPrefs. PrefValStorage chooses, per type, how a value is read and
 * written through PlayerPrefs' int, float or string slots; PrefVal gives the default until its key
 * exists, can save to disk after each write and can keep the value in memory.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Data {
  public static class PrefVal {
    /// <summary>Values kept in the player's preferences (PlayerPrefs).</summary>
    public static readonly PrefValStorage player = new PrefValStorage();
  }

  /// <summary>
  /// Makes values kept under a key. `save` writes the preferences to disk on each write; `cached`
  /// keeps the value in memory instead of reading the preferences each time.
  /// </summary>
  public class PrefValStorage {
    public PrefVal<bool> boolean(string key, bool defaultValue, bool save = false, bool cached = false) {
      // Stored as 1 or 0; any non-zero int reads as true.
      return new PrefVal<bool>(key, defaultValue, save, cached, k => PlayerPrefs.GetInt(k) != 0, (k, v) => PlayerPrefs.SetInt(k, v ? 1 : 0));
    }

    public PrefVal<int> integer(string key, int defaultValue) {
      // Never saved to disk on write and never cached, as with flt, str and custom.
      return new PrefVal<int>(key, defaultValue, false, false, k => PlayerPrefs.GetInt(k), PlayerPrefs.SetInt);
    }

    /// <summary>Kept as the int of the same bits.</summary>
    public PrefVal<uint> unsingedInteger(string key, uint defaultValue, bool save = false) {
      // The bits are reinterpreted both ways, so 4000000000 is kept as -294967296 and read back as
      // 4000000000.
      return new PrefVal<uint>(
        key, defaultValue, save, false, k => unchecked((uint) PlayerPrefs.GetInt(k)), (k, v) => PlayerPrefs.SetInt(k, unchecked((int) v))
      );
    }

    public PrefVal<DateTime> dateTime(string key, DateTime defaultValue) {
      // The DateTime goes in as the invariant text of ToBinary, so its kind survives the round
      // trip.
      return custom(
        key, defaultValue, d => d.ToBinary().ToString(CultureInfo.InvariantCulture),
        s => DateTime.FromBinary(long.Parse(s, CultureInfo.InvariantCulture))
      );
    }

    public PrefVal<float> flt(string key, float defaultValue) {
      return new PrefVal<float>(key, defaultValue, false, false, k => PlayerPrefs.GetFloat(k), PlayerPrefs.SetFloat);
    }

    public PrefVal<string> str(string key, string defaultValue) {
      return new PrefVal<string>(key, defaultValue, false, false, k => PlayerPrefs.GetString(k), PlayerPrefs.SetString);
    }

    public PrefVal<A> custom<A>(string key, A defaultValue, Fn<A, string> serialize, Fn<string, A> deserialize) {
      return new PrefVal<A>(
        key, defaultValue, false, false, k => deserialize(PlayerPrefs.GetString(k)), (k, v) => PlayerPrefs.SetString(k, serialize(v))
      );
    }
  }

  /// <summary>A value kept under a key in PlayerPrefs; the default until it is first written.</summary>
  public class PrefVal<A> {
    readonly string key;
    readonly A defaultValue;
    readonly bool save, cached;
    readonly Fn<string, A> get;
    readonly Act<string, A> set;
    bool hasCache;
    A cache;

    internal PrefVal(string key, A defaultValue, bool save, bool cached, Fn<string, A> get, Act<string, A> set) {
      this.key = key;
      this.defaultValue = defaultValue;
      this.save = save;
      this.cached = cached;
      this.get = get;
      this.set = set;
    }

    public A read {
      get {
        // Once cached the value is never reread, so changes made to PlayerPrefs elsewhere are not
        // seen.
        if (hasCache) return cache;
        // The key's presence, not the stored value, decides the default, so a stored 0 or "" is
        // returned as is.
        var value = PlayerPrefs.HasKey(key) ? get(key) : defaultValue;
        if (cached) {
          cache = value;
          hasCache = true;
        }
        return value;
      }
    }

    public void write(A value) {
      set(key, value);
      // Without save the write is not written to disk here.
      if (save) PlayerPrefs.Save();
      if (cached) {
        cache = value;
        hasCache = true;
      }
    }

    public A value {
      get { return read; }
      set { write(value); }
    }

    /// <summary>
    /// Reads, applies f and writes the result; with v =&gt; v + 1 a stored 3 becomes 4.
    /// </summary>
    public void writeFn(Fn<A, A> f) { write(f(read)); }

    public override string ToString() { return $"PrefVal({key}: {read})"; }
  }
}
