/*
 * Destroys its object a set delay after its first contact with a collider on a masked layer, by
 * default terrain. The delayed callback emits pooled particles, destroys the object, pushes nearby
 * non-kinematic bodies with a ring of raycast impulses, and can spawn a replacement prefab that
 * takes over the sprite material. The exploded flag lets only the first matching collision
 * schedule this work.
 */
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;

namespace Assets.Code.Utils {
    public class DestroyOnCollision: MonoBehaviour {
        public float delay = 1;
        public LayerMask mask = 1 << (int) SRLayers.Terrain;

        public PooledParticles particlesPrefab;
        public GameObject instantiatePrefabOnDestoy;
        public bool doNotTransferMaterial;

        public float explosionStrength;
        public float explosionDistance;

        /// <summary>
        /// Set on the first matching hit and never cleared here, so later hits on masked layers do
        /// nothing.
        /// </summary>
        private bool exploded;

        void OnEnable() {
        }

        void OnCollisionEnter2D(Collision2D collision) {
            if (!enabled) return;

            // Shift binds tighter than &, so this tests the collider's layer bit against the mask.
            if ((1 << collision.gameObject.layer & mask.value) != 0) {
                if (exploded) return;
                exploded = true;
                com.beltelor.LORVARELLib.Concurrent.ASync.WithDelayFixedUpdate(
                    this.gameObject, delay, () => {
                        if (particlesPrefab) {
                            particlesPrefab.emit(transform.position, transform.rotation);
                        }
                        // Destroy takes effect at the end of the frame, so explode and Instantiate
                        // below can still read the transform.
                        Destroy(gameObject);
                        explode();
                        if (instantiatePrefabOnDestoy != null) {
                            var go = (GameObject) Instantiate(
                                instantiatePrefabOnDestoy, transform.position, transform.rotation
                            );
                            if(!doNotTransferMaterial) transferMaterial(this.gameObject, go);
                        }
                    }
                );
            }
        }

        static void transferMaterial(GameObject thiz, GameObject that) {
            if (!thiz || !that) return;
            // SpriteRenderer check is only used to avoid nasty runtime errors, will silently fail
            var thizRenderer =  thiz.GetComponent<SpriteRenderer>();
            var thatRenderer = that.GetComponent<SpriteRenderer>();
            if (!thizRenderer || !thatRenderer) return;
            thatRenderer.sharedMaterial = thizRenderer.sharedMaterial;
        }

        void explode() {
            if (explosionStrength < 0.0001f) return;
            var center = (Vector2)transform.position;
            float size = explosionDistance;
            const int count = 15;
            for (var index = 0; index < count; index++) {
                float angle = 2 * Mathf.PI * index / count;
                var direction = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
                var hit = Physics2D.Raycast(center, direction, size);
                if (hit.rigidbody != null && !hit.rigidbody.isKinematic) {
                    float dist = hit.distance;
                    // Force falls linearly from a full share at the center to zero at the range;
                    // for example, size 4, a hit at distance 1 and strength 30 give (4-1)/4*30/15
                    // = 1.5 for that ray.
                    float force = (size - dist) / size * explosionStrength / count;
                    hit.rigidbody.AddForceAtPosition(direction * force, hit.point, ForceMode2D.Impulse);
                }
            }
        }
    }
}
