// Stands in for Unity's Input: the primary mouse button and pointer position, fed by the host's taps.
namespace UnityEngine {
  public static class Input {
    internal static int downFrame = -1;

    // Screen pixels, origin at the bottom left.
    public static Vector3 mousePosition { get; internal set; }

    public static bool GetMouseButtonDown(int button) { return button == 0 && downFrame == Time.frameCount; }
  }

  public static partial class Engine {
    // A tap at screen pixel (x, y), origin at the bottom left: the button is down during the next frame.
    public static void tap(float x, float y) {
      Input.mousePosition = new Vector3(x, y);
      Input.downFrame = Time.frameCount + 1;
    }
  }
}
