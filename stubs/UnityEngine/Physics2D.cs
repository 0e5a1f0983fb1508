// Stands in for Unity's 2D physics: rigid bodies integrate gravity, forces and torque each fixed step, and a plain
// contact model (not a physics engine) keeps the circle and box colliders of moving bodies out of the colliders
// that do not move (edges such as terrain, boxes, circles, kinematic bodies): the body is pushed out and loses its
// speed into the surface, with no bounce and no friction. Moving bodies pass through each other. A body hung on a
// HingeJoint2D rides on the body it hangs from and only spins (inertia is the mass in this stand-in). Collision
// enter/stay and trigger enter messages go to both objects; IsTouchingLayers and Raycast read the same shapes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
  public enum ForceMode2D { Force, Impulse }

  public class Rigidbody2D : Component {
    Vector2 force;
    float torque;
    internal int touchedLayers;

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

    // Whether one of its colliders touched a collider on one of these layers in the last physics step.
    public bool IsTouchingLayers(int layerMask = -1) { return (touchedLayers & layerMask) != 0; }

    internal HingeJoint2D hinge {
      get { var j = GetComponent<HingeJoint2D>(); return j && j.enabled && j.connectedBody ? j : null; }
    }

    // The free body that carries this one (itself unless it hangs on a hinge).
    internal Rigidbody2D carrier { get { var h = hinge; return h ? h.connectedBody.carrier : this; } }

    internal void integrate(float dt) {
      if (isKinematic) { force = Vector2.zero; torque = 0; return; }
      var h = hinge;
      if (!h) {
        velocity += (Physics2D.gravity * gravityScale + force / mass) * dt;
        transform.position += (Vector3) (velocity * dt);
      }
      angularVelocity = (angularVelocity + torque / mass * Mathf.Rad2Deg * dt) / (1 + dt * angularDrag);
      force = Vector2.zero;
      torque = 0;
      transform.rotation = transform.rotation * Quaternion.Euler(0, 0, angularVelocity * dt);
      if (h) h.follow();
    }

    // Pushed out of a fixed collider by `depth` along `normal`; the speed into the surface at `point` is taken away.
    internal void push(Vector2 point, Vector2 normal, float depth) {
      transform.position += (Vector3) (normal * depth);
      var r = point - (Vector2) transform.position;
      var w = angularVelocity * Mathf.Deg2Rad;
      var into = Vector2.Dot(velocity + new Vector2(-w * r.y, w * r.x), normal);
      if (into >= 0) return;
      var rn = r.x * normal.y - r.y * normal.x;
      var j = -into * mass / (1 + rn * rn);
      velocity += normal * (j / mass);
      angularVelocity += rn * j / mass * Mathf.Rad2Deg;
    }
  }

  public class Collider2D : Behaviour {
    [field: SerializeField] public bool isTrigger { get; set; }
    [field: SerializeField] public Vector2 offset { get; set; }

    public Rigidbody2D attachedRigidbody {
      get {
        for (var t = transform; t != null; t = t.parent) { var b = t.GetComponent<Rigidbody2D>(); if (b) return b; }
        return null;
      }
    }

    internal bool moving { get { var b = attachedRigidbody; return b && !b.isKinematic; } }

    // The shape in world space as convex parts: corners (one for a circle) and a radius.
    internal virtual IEnumerable<(Vector2[] p, float r)> parts() { yield return (new[] {world(Vector2.zero)}, 0); }

    protected Vector2 world(Vector2 local) { return transform.TransformPoint(offset + local); }
  }

  public class CircleCollider2D : Collider2D {
    [field: SerializeField] public float radius { get; set; } = .5f;

    internal override IEnumerable<(Vector2[] p, float r)> parts() {
      yield return (new[] {world(Vector2.zero)}, radius * Mathf.Abs(transform.lossyScale.x));
    }
  }

  public class BoxCollider2D : Collider2D {
    [field: SerializeField] public Vector2 size { get; set; } = Vector2.one;

    internal override IEnumerable<(Vector2[] p, float r)> parts() {
      var h = size / 2;
      yield return (new[] {world(new Vector2(-h.x, -h.y)), world(new Vector2(h.x, -h.y)), world(h), world(new Vector2(-h.x, h.y))}, 0);
    }
  }

  public class EdgeCollider2D : Collider2D {
    [field: SerializeField] public Vector2[] points { get; set; } = {new Vector2(-.5f, 0), new Vector2(.5f, 0)};

    internal override IEnumerable<(Vector2[] p, float r)> parts() {
      for (var i = 0; i + 1 < points.Length; i++) yield return (new[] {world(points[i]), world(points[i + 1])}, 0);
    }
  }

  public class Joint2D : Behaviour {
    [field: SerializeField] public Rigidbody2D connectedBody { get; set; }
  }

  public class HingeJoint2D : Joint2D {
    // Where the hinge sits on the connected body: taken from where this body is when it first hangs there.
    Vector3? anchor;

    // Angular speed of the attached body relative to the connected one, in degrees per second.
    public float jointSpeed {
      get {
        var own = GetComponent<Rigidbody2D>();
        return (own ? own.angularVelocity : 0) - (connectedBody ? connectedBody.angularVelocity : 0);
      }
    }

    internal void follow() {
      var c = connectedBody.transform;
      if (anchor == null) anchor = c.InverseTransformPoint(transform.position);
      transform.position = c.TransformPoint(anchor.Value);
      var r = (Vector2) (transform.position - c.position);
      var w = connectedBody.angularVelocity * Mathf.Deg2Rad;
      GetComponent<Rigidbody2D>().velocity = connectedBody.velocity + new Vector2(-w * r.y, w * r.x);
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

    // The pairs (moving collider, fixed collider) that touched in the last step, with their contact.
    static Dictionary<(Collider2D, Collider2D), ContactPoint2D> touching = new Dictionary<(Collider2D, Collider2D), ContactPoint2D>();

    // The nearest non-trigger collider along the ray; colliders that hold the origin are not hit.
    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) {
      var d = direction / direction.magnitude;
      var hit = default(RaycastHit2D);
      foreach (var c in colliders().Where(c => !c.isTrigger))
        foreach (var (p, r) in c.parts()) {
          if (p.Length > 2 && contains(p, origin)) continue;
          var t = p.Length == 1 ? rayCircle(origin, d, p[0], r) : raySegments(origin, d, p);
          if (t < 0 || t > distance) continue;
          distance = t;
          hit = new RaycastHit2D {rigidbody = c.attachedRigidbody, distance = t, point = origin + d * t};
        }
      return hit;
    }

    static Collider2D[] colliders() {
      return Engine.liveObjects().SelectMany(go => go.GetComponents<Collider2D>()).Where(c => c.enabled).ToArray();
    }

    internal static void simulate(float dt) {
      var bodies = Engine.liveObjects().SelectMany(go => go.GetComponents<Rigidbody2D>()).OrderBy(b => (bool) b.hinge).ToArray();
      foreach (var body in bodies) { body.integrate(dt); body.touchedLayers = 0; }
      var all = colliders();
      var fixedOnes = all.Where(c => !c.moving).ToArray();
      var now = new Dictionary<(Collider2D, Collider2D), ContactPoint2D>();
      foreach (var a in all.Where(c => c.moving))
        foreach (var b in fixedOnes) {
          var body = a.attachedRigidbody;
          foreach (var pb in b.parts()) {
            var hinge = body.hinge;
            if (hinge) hinge.follow();
            foreach (var pa in a.parts()) {
              if (!overlap(pa, pb, out var normal, out var depth, out var point)) continue;
              now[(a, b)] = new ContactPoint2D {point = point, normal = normal};
              body.touchedLayers |= 1 << b.gameObject.layer;
              if (!a.isTrigger && !b.isTrigger) body.carrier.push(point, normal, depth);
            }
          }
        }
      foreach (var body in bodies) { var h = body.hinge; if (h) h.follow(); }
      var before = touching;
      touching = now;
      foreach (var pair in now) {
        var (a, b) = pair.Key;
        var enter = !before.ContainsKey(pair.Key);
        if (a.isTrigger || b.isTrigger) {
          if (enter) { send(a.gameObject, "OnTriggerEnter2D", b); send(b.gameObject, "OnTriggerEnter2D", a); }
          continue;
        }
        var message = enter ? "OnCollisionEnter2D" : "OnCollisionStay2D";
        var c = pair.Value;
        send(a.gameObject, message, new Collision2D {gameObject = b.gameObject, contacts = new[] {c}});
        send(b.gameObject, message, new Collision2D {
          gameObject = a.gameObject, contacts = new[] {new ContactPoint2D {point = c.point, normal = c.normal * -1}}
        });
      }
    }

    // Unity sends these to disabled behaviours too.
    static void send(GameObject go, string message, object arg) {
      if (go) foreach (var c in go.GetComponents<MonoBehaviour>()) Engine.send(c, message, arg);
    }

    // Whether part a overlaps part b; the normal points from b to a, the point lies on the touching surface.
    static bool overlap((Vector2[] p, float r) a, (Vector2[] p, float r) b, out Vector2 normal, out float depth, out Vector2 point) {
      normal = point = Vector2.zero;
      depth = float.MaxValue;
      if (a.p.Length == 1 || b.p.Length == 1) {
        var aRound = a.p.Length == 1;
        var (c, other) = aRound ? (a.p[0], b.p) : (b.p[0], a.p);
        point = closest(other, c);
        var d = c - point;
        var dist = d.magnitude;
        var inside = other.Length > 2 && contains(other, c);
        if (!inside && dist >= a.r + b.r) return false;
        normal = (dist > 1e-6f ? d / dist : new Vector2(0, 1)) * (inside ^ !aRound ? -1 : 1);
        depth = inside ? a.r + b.r + dist : a.r + b.r - dist;
        return true;
      }
      foreach (var poly in new[] {a.p, b.p})
        for (var i = 0; i < poly.Length; i++) {
          var e = poly[(i + 1) % poly.Length] - poly[i];
          if (e.sqrMagnitude < 1e-12f) continue;
          var axis = new Vector2(-e.y, e.x) / e.magnitude;
          var (aMin, aMax) = (a.p.Min(q => Vector2.Dot(q, axis)), a.p.Max(q => Vector2.Dot(q, axis)));
          var (bMin, bMax) = (b.p.Min(q => Vector2.Dot(q, axis)), b.p.Max(q => Vector2.Dot(q, axis)));
          var (up, down) = (bMax - aMin, aMax - bMin);
          if (Math.Min(up, down) <= 0) return false;
          if (Math.Min(up, down) < depth) { depth = Math.Min(up, down); normal = up < down ? axis : axis * -1; }
        }
      var n = normal;
      point = a.p.OrderBy(q => Vector2.Dot(q, n)).First();
      return true;
    }

    static Vector2 closest(Vector2[] poly, Vector2 c) {
      var best = poly[0];
      for (var i = 0; i + 1 < poly.Length + (poly.Length > 2 ? 1 : 0); i++) {
        var (a, e) = (poly[i], poly[(i + 1) % poly.Length] - poly[i]);
        var q = a + e * (e.sqrMagnitude > 0 ? Mathf.Clamp01(Vector2.Dot(c - a, e) / e.sqrMagnitude) : 0);
        if ((c - q).sqrMagnitude < (c - best).sqrMagnitude) best = q;
      }
      return best;
    }

    static float cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }

    static bool contains(Vector2[] poly, Vector2 c) {
      var sides = poly.Select((a, i) => cross(poly[(i + 1) % poly.Length] - a, c - a)).ToArray();
      return sides.All(s => s >= 0) || sides.All(s => s <= 0);
    }

    static float rayCircle(Vector2 o, Vector2 d, Vector2 c, float r) {
      var f = o - c;
      var b = Vector2.Dot(f, d);
      var disc = b * b - (f.sqrMagnitude - r * r);
      return f.sqrMagnitude < r * r || disc < 0 ? -1 : -b - (float) Math.Sqrt(disc);
    }

    static float raySegments(Vector2 o, Vector2 d, Vector2[] p) {
      var best = -1f;
      for (var i = 0; i < p.Length; i++) {
        var e = p[(i + 1) % p.Length] - p[i];
        var den = cross(d, e);
        if (Math.Abs(den) < 1e-9f) continue;
        var (t, s) = (cross(p[i] - o, e) / den, cross(p[i] - o, d) / den);
        if (t >= 0 && s >= 0 && s <= 1 && (best < 0 || t < best)) best = t;
      }
      return best;
    }
  }
}
