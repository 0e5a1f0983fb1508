/*
 * Posts a "Custom trigger" analytics event with this object's action and label when a body or
 * wheel enters its 2D trigger, at most once per cooldown seconds.
 */
using UnityEngine;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;

namespace Assets.Code.Utils {
  public class AnalyticsOnTrigger : MonoBehaviour {

    /// <summary>
    /// Shared by every instance and must be assigned before any trigger fires.
    /// </summary>
    public static IGAClient analytics;

    public float cooldown = 1f;
    public string action;
    public string label;
    /// <summary>
    /// Starts far in the past so the first hit passes the cooldown check.
    /// </summary>
    float lastTrigger = -float.MaxValue;

    void OnTriggerEnter2D(Collider2D collision) {
      if (!enabled) return; //如果不可用则忽略。
      if (Time.time - lastTrigger < cooldown) return;
      
      //如果触发的物体层级是身体或者轮胎。
      if (collision.gameObject.layer == (int)SRLayers.Body || collision.gameObject.layer == (int)SRLayers.Wheel)
      {
        lastTrigger = Time.time;
        analytics.Event(new GAEvent("Custom trigger", action, label));
      }
    }
  }
}
