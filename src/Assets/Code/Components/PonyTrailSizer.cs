/*
 * Widens a trail as its object moves faster. Each frame it eases the width toward a speed-based
 * target, and it resets the width to the minimum on enable and disable.
 */
using AdvancedInspector;
using UnityEngine;

namespace Assets.Code.Components {
    public class PonyTrailSizer : MonoBehaviour {
        public TrailRenderer trail;
        public RangeFloat trailWidthRange;
        public float maxMoveSpeed;
        public float changeSpeed;

        private Vector3 lastPos;

        public void OnEnable() {
            // Starting from the current position stops the first frame from counting the distance
            // moved while disabled as speed.
            this.lastPos = transform.position;
            this.trail.startWidth = this.trailWidthRange.min;
        }

        public void OnDisable() {
            this.trail.startWidth = this.trailWidthRange.min;
        }
        
        public void LateUpdate() {
            // A paused frame (time scale zero) passes no time, so there is no speed to measure.
            if (Time.deltaTime == 0) return;
            var position = this.transform.position;
            var speed = (position - lastPos).magnitude / Time.deltaTime;
            this.lastPos = position;
            
            var lastWidth = trail.startWidth;
            // Mathf.Lerp clamps t to 0..1, so any speed above maxMoveSpeed gives the maximum
            // width. For example, with min 0.1, max 0.3 and speed at half of maxMoveSpeed, the
            // target is 0.2; with deltaTime*changeSpeed at 0.1, a width of 0.1 moves to 0.11.
            trail.startWidth = trail.endWidth = Mathf.Lerp(lastWidth, Mathf.Lerp(trailWidthRange.min, trailWidthRange.max, speed / maxMoveSpeed), Time.deltaTime * changeSpeed);
        }
    }
}
