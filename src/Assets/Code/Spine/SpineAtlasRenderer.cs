using UnityEngine;

namespace Assets.Code.Spine {
  /// <summary>
  /// Shows one region of the pony's Spine atlas (an item's icon) with the skeleton's two-colour
  /// tint and the item's material.
  /// </summary>
  public class SpineAtlasRenderer : MonoBehaviour {
    public string atlasRegion { get; private set; } = "";
    public Color dark { get; private set; } = Color.white;
    public Color light { get; private set; } = Color.white;
    public Material material { get; private set; }

    public void setAtlasRegion(string region) { atlasRegion = region; }

    public void set2Colors(Color dark, Color light) {
      this.dark = dark;
      this.light = light;
    }

    public void setMaterialPrototype(Material prototype) { material = prototype; }
  }
}
