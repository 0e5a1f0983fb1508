using com.beltelor.LORVARELLib.Concurrent;

namespace Assets.Code.Init {
  public interface ITryInitSubsystem {
    /// <summary>Starts the subsystem if it can; repeated calls do nothing more.</summary>
    void tryInit();
  }

  /// <summary>A subsystem started later; its future completes once it is up.</summary>
  public interface IDelayedInitSubsystem<A> : ITryInitSubsystem {
    Future<A> future { get; }
  }
}
