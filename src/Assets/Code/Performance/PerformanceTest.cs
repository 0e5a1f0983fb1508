/*
 * Draws an on-screen bar for the longest wall-clock span between a FixedUpdate and the next resume
 * after WaitForFixedUpdate, and the object survives scene loads. beginPhysics opens each span and
 * the coroutine's endPhysics closes it. OnGUI draws the maximum and clears the recording flags, so
 * the next measured span starts a new maximum.
 */
using System.Collections;
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;

namespace Assets.Code.Performance {
  class PerformanceTest : MonoBehaviour {
    bool startedRecording = false;
    bool physicsStarted;
    int physicsStep;
    float physicsStart;
    float lastDiff;
    static GUIStyle _staticRectStyle;

    internal void Start() {
      DontDestroyOnLoad(gameObject);
      StartCoroutine(this.test());
    }

    IEnumerator test() {
      while (true) {
        yield return new WaitForFixedUpdate();
        // WaitForFixedUpdate resumes after the physics step, which closes the span opened in
        // FixedUpdate.
        endPhysics();
      }
    }

    internal void FixedUpdate() {
      this.beginPhysics();
    }

    void log(string text) {
      Debug.Log(physicsStep + " " + text);
    }

    void beginPhysics() {
      physicsStep++;
      // A span that was never closed is closed here before the next one opens.
      if (physicsStarted) {
        endPhysics();
      }
      
      this.physicsStarted = true;
      this.physicsStart = Time.realtimeSinceStartup;
    }

    void endPhysics() {
      if (this.physicsStarted) {
        this.physicsStarted = false;
        var diff = Time.realtimeSinceStartup - this.physicsStart;
        if (!startedRecording) {
          startedRecording = true;
          this.lastDiff = diff;
        }
        else {
          this.lastDiff = Mathf.Max(lastDiff, diff);
        }
      }
    }

    public void OnGUI() {
      this.startedRecording = false;
      this.physicsStarted = false;
      // Seconds become bar pixels: 1.5 ms gives 150 px, which is fully opaque and halfway from
      // green to red.
      var barHeight = this.lastDiff * 1000f * 100;
      var color = Color.Lerp(Color.green, Color.red, Mathf.InverseLerp(100f, 200f, barHeight));
      color.a = Mathf.InverseLerp(50f, 150f, barHeight);
      GUIDrawRect(new Rect(10f, 10f, 10f, barHeight), color);
    }

    public static void GUIDrawRect(Rect position, Color color) {
      if (_staticRectStyle == null) {
        _staticRectStyle = new GUIStyle();
        // A white background texture lets GUI.color tint the box as a plain filled rectangle.
        _staticRectStyle.normal.background = Texture2D.whiteTexture;
      }
      GUI.color = color;
      GUI.Box(position, GUIContent.none, _staticRectStyle);
      GUI.color = Color.white;
    }
  }
}
