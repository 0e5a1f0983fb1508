/*
 * Publishes the squared change in velocity of its body on each fixed step while it touches
 * terrain, and on the step right after a new terrain contact begins.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Utils {
    public class MotorcycleCollision2DForce: MonoBehaviour {
        public readonly Subject<float> collisionForce = new Subject<float>();

        bool active, previousTouching;
        Vector2 previousVelocity;
        Rigidbody2D body;

        void Start() {
            body = GetComponent<Rigidbody2D>();
        }

        public void FixedUpdate () {
            var velocity = body.velocity;
            var touching = body.IsTouchingLayers(1 << (int) SRLayers.Terrain);

            // active forces one more push on the step after contact starts, even if the body has
            // already left terrain; for example, velocity (3,-4) after (3,0) pushes 16.
            if (active || touching) {
                active = false;
                var velocityDiff = velocity - previousVelocity;
                collisionForce.push(velocityDiff.sqrMagnitude);
            }

            if (!previousTouching && touching) {
                active = true;
            }
            previousTouching = touching;
            previousVelocity = velocity;
        }
    }
}
