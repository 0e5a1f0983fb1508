/*
 * Pairs a value with the url it came from; withUrl attaches one to any value, as the fetcher does
 * to each url's error text.
 */
namespace com.beltelor.LORVARELGame.Data {
  public struct WithUrl<A> {
    public readonly string url;
    public readonly A value;

    public WithUrl(string url, A value) {
      this.url = url;
      this.value = value;
    }

    public override string ToString() { return $"WithUrl[{url}: {value}]"; }
  }

  public static class WithUrlExts {
    public static WithUrl<A> withUrl<A>(this A value, string url) { return new WithUrl<A>(url, value); }
  }
}
