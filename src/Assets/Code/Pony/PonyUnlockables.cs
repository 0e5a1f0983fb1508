/*
 * Keeps the set of unlocked pony items. It is loaded at construction from a '|'-joined string
 * under the given prefs key and rewritten in full whenever a new item is unlocked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;

namespace Assets.Code.Pony {
public class PonyUnlockables {
    private readonly string prefsName;
    /// <summary>
    /// Set membership uses PonyItemData's own equality and hash code.
    /// </summary>
    private readonly HashSet<PonyItemData> unlockedItems = new HashSet<PonyItemData>();

    public PonyUnlockables(string prefsName) {
      this.prefsName = prefsName;
      loadPrefs();
    }

    public bool isUnlocked(PonyItemData item) {
      return unlockedItems.Contains(item);
    }

    public void unlock(PonyItemData item) {
      if (!unlockedItems.Contains(item)) {
        unlockedItems.Add(item);
        // Saves only when the item was new, so repeat unlocks write nothing.
        savePrefs();
      }
    }

    void loadPrefs() {
      var str = PlayerPrefs.GetString(prefsName, "");
      try {
        // Empty entries are dropped, so an empty or missing pref gives an empty set.
        var items = str.Split(new[]{'|'}, StringSplitOptions.RemoveEmptyEntries)
          .Select(item => new PonyItemData(item));

        foreach (var ponyItemData in items) {
          unlockedItems.Add(ponyItemData);
        }
            
      } catch (Exception e) {
        // Items are parsed lazily and added one by one, so those before a failing entry stay
        // unlocked.
        Log.error("Failed parsing PonyUnlockables. data: " + str);
        if (Log.isDebug) Log.error(e);
      }
    }
        
    void savePrefs() {
      var str = string.Join("|", unlockedItems.Select(it => it.serialize()).ToArray());
      PlayerPrefs.SetString(prefsName, str);
      PlayerPrefs.Save();
    }
  }
}
