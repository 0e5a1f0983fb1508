// Stands in for Ferr2D's path terrain component and its terrain material asset (no mesh is built).
using UnityEngine;

public class Ferr2DT_TerrainMaterial : Object { }

public class Ferr2DT_PathTerrain : MonoBehaviour {
  public bool createCollider = true;
  [field: SerializeField] public Ferr2DT_TerrainMaterial TerrainMaterial { get; set; }
}
