// Stands in for Unity's PlayerPrefs: key/value settings kept in a JSON file, so they survive a restart.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
  public static class PlayerPrefs {
    // Entry: [type ("i", "f" or "s"), value].
    static Dictionary<string, string[]> entries;
    static string path;

    // Set by the host; reloads from the new file.
    public static string file {
      get { return path ?? Path.Combine(System.Environment.CurrentDirectory, "PlayerPrefs.json"); }
      set { path = value; entries = null; }
    }

    static Dictionary<string, string[]> prefs {
      get {
        if (entries == null)
          entries = File.Exists(file)
            ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(file))
            : new Dictionary<string, string[]>();
        return entries;
      }
    }

    static string get(string key, string type) {
      return prefs.TryGetValue(key, out var e) && e[0] == type ? e[1] : null;
    }

    static void set(string key, string type, string value) {
      prefs[key] = new[] {type, value};
      // Every Set writes the whole file at once; Unity keeps changes in memory until Save is
      // called or the application quits.
      Save();
    }

    public static int GetInt(string key, int defaultValue = 0) {
      var v = get(key, "i");
      return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
    }

    public static float GetFloat(string key, float defaultValue = 0) {
      var v = get(key, "f");
      return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
    }

    public static string GetString(string key, string defaultValue = "") { return get(key, "s") ?? defaultValue; }

    public static void SetInt(string key, int value) { set(key, "i", value.ToString(CultureInfo.InvariantCulture)); }
    public static void SetFloat(string key, float value) { set(key, "f", value.ToString("R", CultureInfo.InvariantCulture)); }
    public static void SetString(string key, string value) { set(key, "s", value ?? ""); }
    public static bool HasKey(string key) { return prefs.ContainsKey(key); }
    public static void DeleteAll() { prefs.Clear(); Save(); }

    public static void Save() {
      var dir = Path.GetDirectoryName(Path.GetFullPath(file));
      Directory.CreateDirectory(dir);
      File.WriteAllText(file, JsonSerializer.Serialize(prefs));
    }
  }
}
