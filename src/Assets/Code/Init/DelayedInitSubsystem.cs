/*
 * Completes a promise-backed future the first time tryInit finds a source. The source is the
 * backing future's value when it is available, otherwise the cached reader's result, and it is
 * passed through the mapper. tryInit may be called repeatedly. It does nothing once the future has
 * completed, or once the mapper has returned None, so a rejected source is never retried. The
 * static class is a factory that returns the interface type.
 */
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;

namespace Assets.Code.Init {
  public class DelayedInitSubsystem<Source, MapResult> : IDelayedInitSubsystem<MapResult>, ITryInitSubsystem {
    readonly Future<Source> backing;
    readonly Fn<Option<Source>> readCached;
    public Future<MapResult> future { get; }
    readonly Promise<MapResult> promise;
    readonly Fn<Source, Option<MapResult>> mapper;
    readonly string name;
    readonly ILog log;

    public DelayedInitSubsystem(
      Future<Source> backing, Fn<Option<Source>> readCached, Fn<Source, Option<MapResult>> mapper,
      string name, ILog log
    ) {
      future = Future<MapResult>.async(out promise);
      this.backing = backing;
      this.readCached = readCached;
      this.mapper = mapper;
      this.name = name;
      this.log = log;
    }

    /// <summary>
    /// Latched to true after the mapper returns None and never reset, which blocks every later
    /// attempt.
    /// </summary>
    bool mapperReturnedNone;
    public void tryInit() {
      if (mapperReturnedNone) {
        if (log.isDebug) log.debug($"{name} not trying to init, mapper returned None before!");
        return;
      }
      if (future.isCompleted) {
        if (log.isDebug) log.debug($"{name} already initialized!");
        return;
      }
      // Prefers the backing future's value over the cache. The break makes the body run at most
      // once.
      foreach (var source in backing.value || readCached()) {
        if (log.isDebug) {
          var from = backing.value.isDefined ? "backing future" : "cache";
          log.debug($"Initializing {name} from {from}");
        }
        var result = mapper(source);
        // A defined result completes the promise, which settles the public future.
        if (result.isDefined) promise.complete(result.get);
        else mapperReturnedNone = true;
        break;
      }
    }
  }

  public static class DelayedInitSubsystem {
    public static IDelayedInitSubsystem<MapResult> a<Source, MapResult>(
      Future<Source> backing, Fn<Option<Source>> readCached, Fn<Source, Option<MapResult>> mapper,
      string name, ILog log
    ) => new DelayedInitSubsystem<Source, MapResult>(backing, readCached, mapper, name, log);
  }
}
