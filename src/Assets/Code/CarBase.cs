/*
 * Drives a 2D car body with forces. Each physics step pushes the body forward or backward along
 * its own x axis, spins the wheels the same way, and always adds the tilt torque. From init on,
 * wheel contacts stamp the time of the latest collision.
 */
using Assets.Code.Models;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code {
  /// <summary>A drivable car: the body is pushed and tilted by the player's input each physics step.</summary>
  public class Car : BaseCar {
    public Rigidbody2D body;
    public Rigidbody2D[] wheels = new Rigidbody2D[0];
    public CarSprites carSprites;
    public float maxSpeed = 10;
    public float wheelSpeed = 1000;
    public float wheelForce = 50;
    public float forceRight = 10;
    public float rotationForce = 10;
    public Vector2 relativeForce;

    /// <summary>
    /// Stays negative infinity until a wheel first touches something. After that it is refreshed on
    /// every collision enter and stay.
    /// </summary>
    protected float lastWheelCollision = float.NegativeInfinity;

    public virtual bool disableCarAudio => false;

    public virtual void init(bool realPlayer = false) {
      foreach (var wheel in wheels)
        wheel.gameObject.EnsureComponent<Collision2DObs>().collisionEnterStay.subscribe(_ => lastWheelCollision = Time.time);
    }

    public float calcForwardVelocity() {
      var forward = this.forward;
      // Dot product of the velocity with the body's facing, so rolling backwards gives a negative
      // value.
      return body.velocity.x * forward.x + body.velocity.y * forward.y;
    }

    Vector2 forward => body.transform.rotation * new Vector3(1, 0, 0);

    public virtual void updatePhysicsInner(bool accelerate, bool goBack, float tilt) {
      var direction = accelerate ? 1 : goBack ? -1 : 0;
      // Pushes only while the speed in the chosen direction is under maxSpeed. At a forward speed
      // of 12 with maxSpeed 10, accelerating adds nothing. Reversing gives 12 × -1 = -12 < 10 and
      // pushes, which brakes the car. Accelerate wins when both flags are set.
      if (direction != 0 && calcForwardVelocity() * direction < maxSpeed) {
        var push = forward * forceRight * direction + (Vector2) (body.transform.rotation * relativeForce);
        body.AddForceAtPosition(push, body.transform.position, ForceMode2D.Force);
        foreach (var wheel in wheels)
          if (Mathf.Abs(wheel.angularVelocity) < wheelSpeed) wheel.AddTorque(-direction * wheelForce);
      }
      body.AddTorque(tilt * rotationForce);
    }
  }
}
