/*
 * Holds a user id that Firebase accepts. The constructor is private, so create is the only way in,
 * and it rejects a null or empty id and one over 256 characters with a message.
 */
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Android.Bindings.Firebase.Analytics {
  public struct FirebaseUserId {
    public const int MAX_LENGTH = 256;

    public readonly string id;

    FirebaseUserId(string id) { this.id = id; }

    /// <summary>Firebase takes a non-empty id of at most 256 characters.</summary>
    public static Either<string, FirebaseUserId> create(string id) {
      if (string.IsNullOrEmpty(id)) return Either<string, FirebaseUserId>.Left("user id is empty");
      if (id.Length > MAX_LENGTH) return Either<string, FirebaseUserId>.Left($"user id is longer than {MAX_LENGTH}");
      return Either<string, FirebaseUserId>.Right(new FirebaseUserId(id));
    }

    public override string ToString() { return $"FirebaseUserId({id})"; }
  }
}
