/*
 * Car-related components. PonyCar extends Car: each physics update it picks a Spine animation from
 * wheel contact and forward speed, adds a correcting torque when its tilt leaves a set range, then
 * runs the base car physics. ProjectileMovement turns its image along its body's velocity. The two
 * wheel particle classes subscribe in Start to collision events on the wheel joint's object and
 * set a flag for contacts on layers in their mask. FixedUpdate reads that flag and clears it, so
 * mud is emitted only while contacts keep being reported.
 */
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using Spine.Unity;
using UnityEngine;

namespace Assets.Code
{
    /// <summary>
    /// Inspector-set projectile prefab, spawn point, particles and tuning values; the class has no
    /// behavior of its own.
    /// </summary>
    public class CarProjectileBinding : MonoBehaviour
    {
        public ProjectileMovement projectilePrefab;
        public Transform shotPosition;
        public ParticleSystem particles;
        public float pushBackForce = 10f;
        public float fireForce = 30f;
        public float projectileDecayTimer = 3f;
        public float fireCooldown = 1f;
    }

    internal class PonyCar : Car
    {
        [HeaderAttribute("Pony stuff")]
        [SerializeField] private global::Spine.Unity.SkeletonAnimation ponyAnimation;
        [SpineAnimation]
        public string runAnimation;
        [SpineAnimation]
        public string idleAnimation;
        [SpineAnimation]
        public string jumpAnimation;
        [SerializeField] float velocityAnimationScale = 1f;
        [SerializeField] float idleanimationMaxSpeed = 1f;


        [SerializeField] float minRotation = -45;
        [SerializeField] float maxrotation = 45;
        [SerializeField] float rotateBackForce = 50;

        public override bool disableCarAudio => true;


        public override void updatePhysicsInner(bool accelerate, bool goBack, float tilt)
        {
            float velocity = calcForwardVelocity();

            // More than 0.06 seconds since the last wheel contact counts as airborne, so the jump
            // animation plays at normal speed; lastWheelCollision comes from the base Car.
            if (Time.time - lastWheelCollision > .06f)
            {
                ponyAnimation.timeScale = 1;
                ponyAnimation.AnimationName = jumpAnimation;
            }
            else if (Mathf.Abs(velocity) > idleanimationMaxSpeed || accelerate)
            {
                // Run speed follows signed forward velocity, so reversing plays it backward; e.g.
                // velocity 3 with scale 0.5 gives time scale 1.5. This branch is also taken at
                // rest while accelerate is held.
                ponyAnimation.timeScale = velocity * velocityAnimationScale;
                ponyAnimation.AnimationName = runAnimation;
            }
            else
            {
                ponyAnimation.timeScale = 1;
                ponyAnimation.AnimationName = idleAnimation;
            }

            // Euler z lies in 0..360; mapping it to -180..180 makes 350 read as -10, so it
            // compares correctly with the limits.
            float angle = body.transform.localEulerAngles.z;
            if (angle > 180) angle -= 360;
            if (angle < minRotation || angle > maxrotation)
            {
                // Above maxrotation the torque is -rotateBackForce, below minRotation it is
                // positive; e.g. angle 60 with max 45 gives -50. Inside the range no torque is
                // added.
                float rotationForce = -rotateBackForce;
                if (angle < minRotation) rotationForce = -rotationForce;
                body.AddTorque(rotationForce);
            }

            base.updatePhysicsInner(accelerate, goBack, tilt);
        }

        public override void init(bool realPlayer = false)
        {
            // The saved pony skin is put on the skeleton before base initialization runs.
            var skin = Screens.PonyCustomizeScreen.ponySkin;
            skin.readPrefs();
            skin.apply(ponyAnimation);
            base.init(realPlayer);
        }
    }

    public class ProjectileMovement : MonoBehaviour, IMB_Update
    {
        [SerializeField]
        Transform projectileImage;
        public Rigidbody2D body;

        public void Update()
        {
            // LookRotation aims local z along the velocity, and the -90 degree turn about y brings
            // local x onto it, so the image's x axis points where the projectile heads. This
            // overwrites any rotation from changeImageRotation every frame.
            projectileImage.rotation = Quaternion.LookRotation(body.velocity) * Quaternion.Euler(0, -90, 0);
        }

        public void changeImageRotation(Quaternion rotation)
        {
            projectileImage.rotation = rotation;
        }
    }

    internal class WheelParticles : MonoBehaviour
    {
        public float emmisionRate = 1;
        public HingeJoint2D wheelJoint;
        public ParticleSystem mudParticles;
        public LayerMask layerMask;

        ParticleSystem.EmissionModule emission;
        bool doMud;

        public void Start()
        {
            wheelJoint.gameObject.EnsureComponent<Collision2DObs>().collisionEnterStay.subscribe(onCollision);
            emission = mudParticles.emission;
        }
        void onCollision(Collision2D col)
        {
            // Shift binds tighter than &, so this tests the other object's layer bit in the mask;
            // e.g. layer 8 tests bit 256.
            if ((1 << col.gameObject.layer & layerMask) == 0) return;
            doMud = true;
        }

        public void FixedUpdate()
        {
            emission.enabled = doMud;
            // Rate is the absolute wheel speed in degrees per second times emmisionRate, e.g. -200
            // with rate 1 gives 200. It is set even while emission is off.
            emission.rate = new ParticleSystem.MinMaxCurve(Mathf.Abs(wheelJoint.jointSpeed) * emmisionRate);
            doMud = false;
        }
    }

    internal class WheelParticlesAdvanced : MonoBehaviour
    {
        public float emmisionRate = 1;
        public float speedRate = 1;

        public HingeJoint2D wheelJoint;
        public ParticleSystem mudParticles;
        public LayerMask layerMask;

        public Vector3 rotationForward;
        public Vector3 rotationBack;
        public Vector3 posForward;
        public Vector3 posBack;

        public Transform particlesParent;
        public Transform particlesInner;
        ParticleSystem.EmissionModule emission;
        bool doMud;
        ContactPoint2D contact;

        public void Start()
        {
            wheelJoint.gameObject.EnsureComponent<Collision2DObs>().collisionEnterStay.subscribe(onCollision);
            emission = mudParticles.emission;
        }

        void onCollision(Collision2D col)
        {
            if ((1 << col.gameObject.layer & layerMask) == 0) return;

            // Only the first contact point is kept, and a later collision in the same step
            // overwrites it.
            contact = col.contacts[0];
            doMud = true;
        }

        public void FixedUpdate()
        {
            emission.enabled = doMud;
            if (!doMud) return;

            float curSpeed = wheelJoint.jointSpeed;
            emission.rate = new ParticleSystem.MinMaxCurve(Mathf.Abs(curSpeed) * emmisionRate);
            mudParticles.startSpeed = Mathf.Abs(curSpeed) * speedRate;

            particlesParent.position = new Vector3(contact.point.x, contact.point.y, transform.position.z);
            // Turns the parent so its up axis lies along the contact normal: normal (0,1) has
            // angle 90, giving 0 rotation.
            particlesParent.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(contact.normal.y, contact.normal.x) * Mathf.Rad2Deg - 90);
            // A positive wheel speed picks the forward pose; zero or negative picks the back pose.
            particlesInner.localEulerAngles = curSpeed > 0 ? rotationForward : rotationBack;
            particlesInner.localPosition = curSpeed > 0 ? posForward : posBack;
            doMud = false;
        }
    }
}
