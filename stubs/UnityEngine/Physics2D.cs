// Stands in for Unity's 2D physics: rigid bodies integrate gravity, forces and torque each fixed step; nothing collides.
using System.Linq;

namespace UnityEngine {
  public enum ForceMode2D { Force, Impulse }

  public class Rigidbody2D : Component {
    Vector2 force;
    float torque;

    public Vector2 velocity { get; set; }
    public float angularVelocity { get; set; }
    [field: SerializeField] public bool isKinematic { get; set; }
    [field: SerializeField] public float mass { get; set; } = 1;
    [field: SerializeField] public float gravityScale { get; set; } = 1;
    [field: SerializeField] public float angularDrag { get; set; } = 0.05f;

    public void AddTorque(float t) { torque += t; }

    public void AddForceAtPosition(Vector2 f, Vector2 position, ForceMode2D mode) {
      var r = position - (Vector2) transform.position;
      var t = r.x * f.y - r.y * f.x;
      if (mode == ForceMode2D.Force) { force += f; torque += t; return; }
      velocity += f / mass;
      angularVelocity += t / mass * Mathf.Rad2Deg;
    }

    public bool IsTouchingLayers(int layerMask) { return false; }

    internal void integrate(float dt) {
      if (isKinematic) { force = Vector2.zero; torque = 0; return; }
      velocity += (Physics2D.gravity * gravityScale + force / mass) * dt;
      angularVelocity = (angularVelocity + torque / mass * Mathf.Rad2Deg * dt) / (1 + dt * angularDrag);
      force = Vector2.zero;
      torque = 0;
      transform.position += (Vector3) (velocity * dt);
      transform.rotation = transform.rotation * Quaternion.Euler(0, 0, angularVelocity * dt);
    }
  }

  public class Collider2D : Behaviour { }

  public class Joint2D : Behaviour {
    [field: SerializeField] public Rigidbody2D connectedBody { get; set; }
  }

  public class HingeJoint2D : Joint2D {
    // Angular speed of the attached body relative to the connected one, in degrees per second.
    public float jointSpeed {
      get {
        var own = GetComponent<Rigidbody2D>();
        return (own ? own.angularVelocity : 0) - (connectedBody ? connectedBody.angularVelocity : 0);
      }
    }
  }

  public class Collision2D {
    public GameObject gameObject { get; internal set; }
    public ContactPoint2D[] contacts { get; internal set; } = new ContactPoint2D[0];
  }

  public struct ContactPoint2D {
    public Vector2 point { get; internal set; }
    public Vector2 normal { get; internal set; }
  }

  public struct RaycastHit2D {
    public Rigidbody2D rigidbody { get; internal set; }
    public float distance { get; internal set; }
    public Vector2 point { get; internal set; }
  }

  public static class Physics2D {
    public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);

    // Nothing has a collider shape here, so no ray hits.
    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return default(RaycastHit2D); }

    internal static void simulate(float dt) {
      foreach (var body in Engine.liveObjects().SelectMany(go => go.GetComponents<Rigidbody2D>())) body.integrate(dt);
    }
  }
}
