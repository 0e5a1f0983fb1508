/*
 * Keeps the pony's active items, one per item name with a color index, and saves or loads them as
 * a '|'-joined string in player prefs. apply rebuilds the Spine skeleton and sorts its slots by
 * the name part before '_'. Item slots whose exact name matches an active item are colored from
 * colorList; all other item slots lose their attachment. Body slots get the lightened body color.
 * Hidden eye slots are collected and cleared again after every skeleton update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Screens;
using Assets.Code.Spine;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using Spine;
using Spine.Unity;
using Spine.Unity.MeshGeneration;
using TypeSafe;
using UnityEngine;

namespace Assets.Code.Pony {
  public class PonySkin {
    private const string PREFS_NAME = "pony-skin";

    /// <summary>
    /// Used when prefs hold nothing or fail to parse; it goes through the same parseData path as
    /// saved data.
    /// </summary>
    private const string DEFAULT_CONFIG = "akis_1:1|plaukai_1:1|uodega_1:1|galva_1:1|kunas:0";

    public Dictionary<string, PonyItemData> activeItems = new Dictionary<string, PonyItemData>();
    private readonly List<Slot> inactiveEyes = new List<Slot>();
    private readonly List<PonyCustomizeScreen.ColorTabData> colorList;

    public const string CATEGORY_ACCESSORY = "accessory";
    public const string CATEGORY_EYE = "akis";
    public const string CATEGORY_HAIR = "plaukai";
    public const string CATEGORY_TAIL = "uodega";
    public const string CATEGORY_WING = "sparnas";
    public const string CATEGORY_HEAD = "galva";
    public const string CATEGORY_STICKER = "lipdukas";
    public const string NAME_BODY = "kunas";
       
    public static string[] allItemCategories =
      new[] { CATEGORY_ACCESSORY, CATEGORY_EYE, CATEGORY_HAIR, CATEGORY_TAIL, CATEGORY_HEAD, CATEGORY_WING, CATEGORY_STICKER };

    public static string[] mustContainExactlyOne = new[] { CATEGORY_EYE, CATEGORY_HAIR, CATEGORY_TAIL, CATEGORY_HEAD };
    public static string[] canContainOneOrZero = new[] { CATEGORY_STICKER };

    /// <summary>
    /// Slots of these categories have lightenColor applied to both item colors in fixSlots.
    /// </summary>
    public static string[] lighterColor = new[] { CATEGORY_WING };

    public PonySkin(List<PonyCustomizeScreen.ColorTabData> colorList) {
      this.colorList = colorList;
    }

    public void savePrefs() {
      var str = string.Join("|", activeItems.Values.Select(it => it.serialize()).ToArray());
      PlayerPrefs.SetString(PREFS_NAME, str);
      PlayerPrefs.Save();
    }

    public void readPrefs() {
      var str = PlayerPrefs.GetString(PREFS_NAME, DEFAULT_CONFIG);
      try {
        // Any parse failure, such as a bad entry or a duplicate name, falls back to the default
        // set.
        activeItems = parseData(str);
      } catch (Exception) {
        activeItems = parseData(DEFAULT_CONFIG);
      }
    }

    /// <summary>
    /// Keyed by item name, so two entries with the same name make ToDictionary throw, which
    /// readPrefs catches.
    /// </summary>
    private Dictionary<string, PonyItemData> parseData(string data) =>
      data.Split('|').Select(item => new PonyItemData(item)).ToDictionary(item => item.name);
    
    public void setItem(string name, int color) {
      // Removing first turns setItem into a replace, because Add alone throws on an existing name.
      removeItem(name);
      activeItems.Add(name, new PonyItemData(name, color));
    }

    public void removeItem(string name) {
      if (activeItems.ContainsKey(name)) {
        activeItems.Remove(name);
      }
    }

    public bool containsItem(string name, int color) {
      if (activeItems.ContainsKey(name)) {
        return activeItems[name].colorId == color;
      }
      return false;
    }

    public static string getItemCategory(string name) {
      // The first prefix that matches, in allItemCategories order, wins; a name with no listed
      // prefix gives "none".
      foreach (var c in allItemCategories)
        if (name.StartsWith(c)) return c;

      return "none";
    }
    
    public void removeWithPrefix(string prefix) {
      // Keys are copied with ToArray before removal, because changing the dictionary while
      // enumerating its keys throws.
      var toBeRemoved = activeItems.Keys.Where(k => k.StartsWith(prefix)).ToArray();

      foreach (string key in toBeRemoved) {
        this.removeItem(key);
      }
    }

    public void apply(SkeletonAnimation ponyAnimation) {
      // Routes this animation's mesh building through the helper before the skeleton is replaced.
      ponyAnimation.gameObject.EnsureComponent<PonySkinHelper>().setAnimation(ponyAnimation);
      resetSlots(ponyAnimation);
      var slots = ponyAnimation.Skeleton.Slots;

      var bodySlots = new List<Slot>();
      var itemSlots = new List<Slot>();
      foreach (Slot slot in slots) {
        // A head slot whose category is listed lands in both lists. fixSlots keeps or clears its
        // attachment without coloring it, and fixBodySlots gives it the body tint.
        if (allItemCategories.Contains(slotCategory(slot))) {
          itemSlots.Add(slot);
        } else {
          bodySlots.Add(slot);
        }
        if (isHead(slot.Data.Name)) {
          bodySlots.Add(slot);
        }
      }
      
      // Removing before adding keeps a single registration when apply runs again on the same
      // animation.
      ponyAnimation.UpdateComplete -= skeletonUpdate;
      ponyAnimation.UpdateComplete += skeletonUpdate;
      fixSlots(itemSlots);
      fixBodySlots(bodySlots);
    }

    private static string slotCategory(Slot slot) => slot.data.Name.Split('_').First();

    private static void resetSlots(SkeletonAnimation ponyAnimation) {
      // A new skeleton from the same data drops earlier colors and cleared attachments, so each
      // apply starts from the defaults.
      ponyAnimation.skeleton = new Skeleton(ponyAnimation.skeleton.data);
    }

    /// <summary>
    /// Clears the remembered eye slots after every skeleton update, so eyes hidden by fixSlots stay
    /// empty as the animation runs.
    /// </summary>
    private void skeletonUpdate(ISkeletonAnimation renderer) {
      for (int i = 0; i < inactiveEyes.Count; i++) {
        inactiveEyes[i].Attachment = null;
      }
    }

    private static bool isEye(string name) => name.StartsWith(CATEGORY_EYE);

    private static bool isHead(string name) => name.StartsWith(CATEGORY_HEAD);

    private static bool isWing(string name) => name.StartsWith(CATEGORY_WING);
    
    private void fixSlots(List<Slot> slots) {
      for (int i = 0; i < slots.Count; i++) {
        Slot slot = slots[i];
        var found = false;
        // Slots are matched to items by exact full name, not by category.
        foreach (PonyItemData activeItem in activeItems.Values) {
          if (activeItem.name == slot.data.Name) {
            found = true;
            if (!isHead(activeItem.name)) {
              
              try {
                var itemColor = this.itemColor(activeItem);
                var color1 = itemColor.colorDark;
                var color2 = itemColor.colorLight;
                
                if (lighterColor.Contains(slotCategory(slot))) {
                  color1 = lightenColor(color1);
                  color2 = lightenColor(color2);
                }
                
                // An out-of-range color index or a failing material update sends the slot to the
                // catch, which sets both colors to white.
                slot.Set2Colors(color1, color2);
                SpineAttachmentMaterial.attachmentUpdateMaterial(slot.attachment, itemColor.material);
              } catch (Exception) {
                slot.Set2Colors(Color.white, Color.white);
              }
            }
            break;
          }
        }
        if (!found) {
          slot.Attachment = null;
          // Eye slots are remembered so skeletonUpdate can keep clearing them.
          if (isEye(slot.data.Name))
            inactiveEyes.Add(slot);
        }
      }
    }

    private PonyCustomizeScreen.ColorTabData itemColor(PonyItemData data) => this.colorList[data.colorId];

    private void fixBodySlots(List<Slot> slots) {
      var newColorLight = Color.white;
      // Defaults when no body entry is active: white for the light color and mid grey for the dark
      // color.
      var newColorDark = new Color(0.5f, 0.5f, 0.5f);
      
      // Runs only when an entry named NAME_BODY exists, replacing both defaults with its lightened
      // colors.
      activeItems.get(NAME_BODY).each(data => {
        newColorLight = lightenColor(itemColor(data).colorLight);
        newColorDark = lightenColor(itemColor(data).colorDark);
      });

      for (int i = 0; i < slots.Count; i++) {
        var slot = slots[i];
        slot.Set2Colors(newColorDark, newColorLight);
      }
    }

    /// <summary>
    /// Scales the second HSV component, saturation, by 0.8 and converts back, so saturation 1
    /// becomes 0.8 while hue, value and alpha stay the same.
    /// </summary>
    public Color lightenColor(Color color) {
      return color
        .RGBToHSV()
        .mult(1f, 0.8f, 1f, 1f)
        .HSVToRGB();
    }

    public void resetToDefault() {
      this.activeItems = parseData(DEFAULT_CONFIG);
    }
  }
}
