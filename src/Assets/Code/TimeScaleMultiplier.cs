/*
 * Combines time-scale factors. Each active multiplier sits in a static list, and Time.timeScale is
 * set to their product whenever one is turned on or off. E.g. 0.5 and 0.8 give 0.4, and an empty
 * list gives 1.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Collection;
using UnityEngine;

namespace Assets.Code {
  public class TimeScaleMultiplier {
    static readonly RandomList<TimeScaleMultiplier> list = new RandomList<TimeScaleMultiplier>();

    static void refresh() {
      var result = 1f;
      foreach (var tsm in list) result *= tsm.multiplier;
      Time.timeScale = result;
    }

    public static TimeScaleMultiplier a(float multiplier, bool active = true) {
      return new TimeScaleMultiplier(multiplier) {active = active};
    }

    TimeScaleMultiplier(float multiplier) {
      this.multiplier = multiplier;
    }

    private bool _active;
    public bool active {
      get { return _active; }
      set {
        // The list changes only when the value really changes, so setting the same value twice
        // never adds a duplicate.
        if (_active) {
          if (!value) {
            list.Remove(this);
            refresh();
          }
        }
        else {
          if (value) {
            list.Add(this);
            refresh();
          }
        }
        _active = value;
      }
    }

    public readonly float multiplier;
  }
}
