using com.beltelor.LORVARELLib.Data;

namespace com.beltelor.LORVARELLib.Reactive {
  public static class PrefValExts {
    /// <summary>Starts with the stored value; each change is written to the pref.</summary>
    public static RxRef<A> toRxRef<A>(this PrefVal<A> pref) {
      var rx = new RxRef<A>(pref.value);
      rx.changes().subscribe(t => pref.value = t._2);
      return rx;
    }
  }
}
