/*
 * On Start, every Ferr2D path terrain in the active scene is checked. Terrains on the Default
 * layer move to the Terrain layer. Collider-making terrains with any x or y rotation are logged
 * and reset to their z rotation alone. Only after this cleanup is the static onLevelStart event
 * raised with this level.
 */
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

namespace Assets.Code {
  [AdvancedInspector.AdvancedInspectorAttribute(true)]
  public class Level : MonoBehaviour {
    public float bottomLineZ = 0.0f;
    private bool useFinishDelayProp { get { return useFinishDelay; } }
    public bool useFinishDelay = false;
    [AdvancedInspector.InspectAttribute("useFinishDelayProp")]
    public float finishDelaySeconds = 0.5f;
    public WorldBindingLevelPart worldBindingLp;
    
    /// <summary>
    /// Static, so listeners get each started level without holding a Level reference.
    /// </summary>
    public static event Act<Level> onLevelStart;

    internal void Start() {
      var scene = SceneManager.GetActiveScene();

      var terrains = scene.findObjectsOfTypeAll<Ferr2DT_PathTerrain>();

      foreach (var terrain in terrains) {
        if (terrain.gameObject.layer == (int) SRLayers.Default) terrain.gameObject.layer = (int) SRLayers.Terrain;
        if (!terrain.createCollider) continue;
        var rot = terrain.transform.localRotation.eulerAngles;
        // Only x and y rotation are checked; z is kept when the rotation is reset.
        if (rot.x == 0 && rot.y == 0) continue;
        if (Log.isInfo) Log.info($"Bad terrain rotation: {terrain.name}, x={rot.x} y={rot.y}");
        terrain.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, rot.z));
      }
      
      onLevelStart?.Invoke(this);
    }
  }
}
