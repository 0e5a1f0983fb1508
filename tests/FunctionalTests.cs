/*
 * Unit tests for the library's functional helpers and small collections: Option's `||` and `|`
 * operators, validations that gather errors, type matching, the carousel emitter, the random list,
 * and the JSON reader and writer. Each test builds its inputs in place and checks exact results,
 * so no engine or shared state is involved.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.Formats.MiniJSON;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Functional.Matching;
using Xunit;

public class FunctionalTests {
  [Fact] public void optionOrTakesTheFirstSomeAndShortCircuits() {
    var calls = 0;
    // Counts its own calls, so the test can show that `||` leaves the right side unevaluated when
    // the left is already Some.
    Fn<Option<int>> two = () => { calls++; return F.some(2); };
    Assert.Equal(F.some(2), F.none<int>() || two());
    Assert.Equal(F.some(1), F.some(1) || two());
    // Only the first `||` called two(); with F.some(1) on the left, the second expression never
    // reached it.
    Assert.Equal(1, calls);
    // The single `|` takes the right Some when the left is None, and two Nones stay None.
    Assert.Equal(F.some(2), F.none<int>() | F.some(2));
    Assert.Equal(F.none<int>(), F.none<int>() | F.none<int>());
  }

  [Fact] public void validationsAccumulateErrorsInOrder() {
    var ok = Either<string, int>.Right(1).asValidation();
    var e1 = Either<string, int>.Left("e1").asValidation();
    var e2 = Either<string, string>.Left("e2").asValidation();
    // Errors keep the order of the chain: e1, e2, then e3 from the last Either. The Right in
    // between adds nothing.
    Assert.Equal(new[] {"e1", "e2", "e3"},
      e1.and(e2).and(ok).and(Either<string, bool>.Left("e3")).leftOrThrow);
    // With no Left anywhere, the Right values are combined into one tuple, so four Rights give
    // (1,a,1,True).
    Assert.Equal("(1,a,1,True)", ok.and("a".right().l<ImmutableList<string>>()).and(ok).and(true.right().l<string>()).rightValue.get.ToString());
    // sequence keeps one error per failing validation, duplicates included, so e1 appears twice
    // and the Right adds none.
    Assert.Equal(new[] {"e1", "e1"}, new[] {e1, ok, e1}.sequence().leftOrThrow);
    Assert.Equal(new[] {1, 1}, new[] {ok, ok}.sequence().rightValue.get);
  }

  [Fact] public void matchTakesTheFirstFittingTypeOrThrows() {
    // The when clauses are tried in order. An int is IComparable, so 1 stops at the second clause
    // and the int clause is never reached. An object matching no clause makes get throw.
    Fn<object, string> m = o => Match.match(o).returning<string>()
      .when<string>(s => "s").when<IComparable>(_ => "c").when<int>(_ => "i").get();
    Assert.Equal("s", m("x"));
    Assert.Equal("c", m(1));
    Assert.Throws<ArgumentException>(() => m(new object()));
  }

  [Fact] public void carouselRepeatsEachItemByItsCount() {
    // Counts per item: a twice, b zero times, c once. b therefore never appears, and the five
    // items taken follow the order GetEnumerator(1) yields them.
    var c = new CarouselEmitter<string>(new[] {F.t("a", 2), F.t("b", 0), F.t("c", 1)});
    var e = c.GetEnumerator(1);
    var taken = new List<string>();
    for (var i = 0; i < 5 && e.MoveNext(); i++) taken.Add(e.Current);
    Assert.Equal(new[] {"a", "c", "a", "a", "c"}, taken);
    // With its only item counted 0, the carousel has nothing to yield, so MoveNext is false at
    // once.
    Assert.False(new CarouselEmitter<string>(new[] {F.t("a", 0)}).GetRandomSkipEnumerator().MoveNext());
  }

  [Fact] public void randomListRemovesBySwapping() {
    var l = new RandomList<int>();
    foreach (var i in new[] {1, 2, 3, 4}) l.Add(i);
    l.Remove(2);
    l.Remove(4);
    l.Add(5);
    var items = new List<int>();
    foreach (var i in l) items.Add(i);
    // Removing reorders the items, so the list is sorted before the check and only the set of
    // remaining items is compared.
    Assert.Equal(new[] {1, 3, 5}, items.OrderBy(i => i));
  }

  [Fact] public void jsonReadsPlainTypesAndEscapes() {
    var d = (Dictionary<string, object>) Json.Deserialize(
      "{\"s\": \"a\\\"b\\n\\u00e9\", \"i\": -12, \"d\": 1.5e2, \"b\": false, \"n\": null, \"l\": [[], {}]}"
    );
    Assert.Equal("a\"b\né", d["s"]);
    // Integers come back as long and exponent numbers as double, so the expected values must be
    // -12L and 150.0 to compare equal.
    Assert.Equal(-12L, d["i"]);
    Assert.Equal(150.0, d["d"]);
    Assert.Equal(false, d["b"]);
    Assert.Null(d["n"]);
    // An empty JSON array is read as a List<object>.
    Assert.IsType<List<object>>(((List<object>) d["l"])[0]);
    Assert.Equal("{\"s\":\"a\\\"b\\n\\u0001\",\"x\":[1,2.5,true,null]}", Json.Serialize(new Dictionary<string, object> {
      ["s"] = "a\"b\n\u0001", ["x"] = new object[] {1, 2.5f, true, null}
    }));
    // Both an unterminated object and text after a complete value make Deserialize return null
    // rather than throw.
    Assert.Null(Json.Deserialize("{\"a\": 1"));
    Assert.Null(Json.Deserialize("[1] x"));
  }
}
