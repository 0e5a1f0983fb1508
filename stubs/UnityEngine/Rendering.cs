// Stands in for Unity's rendering types (nothing is drawn), particle systems and the immediate-mode GUI.
namespace UnityEngine {
  public class Sprite : Object { }
  public class Material : Object { }
  public class Mesh : Object { }
  public class Texture : Object { }

  public class Texture2D : Texture {
    public static Texture2D whiteTexture { get; } = new Texture2D {name = "white"};
  }

  public class Renderer : Component {
    [field: SerializeField] public bool enabled { get; set; } = true;
    [field: SerializeField] public Material sharedMaterial { get; set; }
    public Material[] sharedMaterials {
      get { return sharedMaterial ? new[] {sharedMaterial} : new Material[0]; }
      // Only the first material is kept, so reading back a longer array gives one element; Unity
      // keeps every material.
      set { sharedMaterial = value != null && value.Length > 0 ? value[0] : null; }
    }
  }

  public class SpriteRenderer : Renderer {
    [field: SerializeField] public Sprite sprite { get; set; }
  }

  public class MeshRenderer : Renderer { }

  public class MeshFilter : Component {
    [field: SerializeField] public Mesh mesh { get; set; }
  }

  public class TrailRenderer : Renderer {
    [field: SerializeField] public float startWidth { get; set; } = 1;
    [field: SerializeField] public float endWidth { get; set; } = 1;
  }

  public class Camera : Behaviour {
    [field: SerializeField] public int cullingMask { get; set; } = -1;
  }

  public class ParticleSystem : Component {
    [SerializeField] bool emissionEnabled = true;
    [SerializeField] float emissionRate = 10;
    [field: SerializeField] public float startSpeed { get; set; } = 5;
    public bool isPlaying { get; private set; }
    public EmissionModule emission { get { return new EmissionModule(this); } }

    public void Play() { Play(true); }
    public void Play(bool withChildren) { isPlaying = true; if (withChildren) each(p => p.isPlaying = true); }
    public void Stop() { isPlaying = false; each(p => p.isPlaying = false); }
    /// <summary>
    /// Nothing is simulated, so there are no particles to remove; in Unity, Clear removes the
    /// system's live particles.
    /// </summary>
    public void Clear() { }

    void each(System.Action<ParticleSystem> a) {
      foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) a(p);
    }

    // A handle: writes through any copy reach the system.
    public struct EmissionModule {
      readonly ParticleSystem system;
      internal EmissionModule(ParticleSystem system) { this.system = system; }
      public bool enabled { get { return system.emissionEnabled; } set { system.emissionEnabled = value; } }
      public MinMaxCurve rate {
        get { return new MinMaxCurve(system.emissionRate); }
        set { system.emissionRate = value.constant; }
      }
    }

    public struct MinMaxCurve {
      public float constant;
      public MinMaxCurve(float constant) { this.constant = constant; }
    }
  }

  public class GUIStyleState {
    public Texture2D background { get; set; }
  }

  public class GUIStyle {
    public GUIStyleState normal { get; set; } = new GUIStyleState();
  }

  public class GUIContent {
    public static GUIContent none { get; } = new GUIContent();
  }

  // OnGUI is sent once a frame, after LateUpdate; what it draws is kept in Engine.guiBoxes until the next frame's.
  public static class GUI {
    public static Color color { get; set; } = Color.white;
    /// <summary>
    /// The content and style arguments are ignored and nothing is drawn; only the rectangle and the
    /// current color are recorded.
    /// </summary>
    public static void Box(Rect position, GUIContent content, GUIStyle style) { Engine.guiBoxes.Add((position, color)); }
  }
}
