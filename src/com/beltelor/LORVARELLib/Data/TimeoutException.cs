/*
 * An exception carrying how long was waited; its message ends like "(after 500ms)".
 */
using System;

namespace com.beltelor.LORVARELLib.Data {
  public class TimeoutException : Exception {
    public readonly Duration duration;

    public TimeoutException(Duration duration, string message) : base($"{message} (after {duration})") {
      this.duration = duration;
    }
  }
}
