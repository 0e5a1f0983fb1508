/*
 * Holds a value or the exception that replaced it; a null exception means success, so fold calls
 * onValue and toEither gives Right, else onException and Left.
 */
using System;

namespace com.beltelor.LORVARELLib.Functional {
  /// <summary>A value, or the exception that stopped its making.</summary>
  public struct Try<A> {
    readonly A value;
    readonly Exception exception;

    public Try(A value) { this.value = value; exception = null; }
    /// <summary>
    /// Passing null here gives a success holding default(A), as does default(Try&lt;A&gt;).
    /// </summary>
    public Try(Exception exception) { value = default(A); this.exception = exception; }

    public B fold<B>(Fn<A, B> onValue, Fn<Exception, B> onException) {
      return exception == null ? onValue(value) : onException(exception);
    }

    public Either<Exception, A> toEither => 
      exception == null ? Either<Exception, A>.Right(value) : Either<Exception, A>.Left(exception);

    public override string ToString() { return exception == null ? $"Success({value})" : $"Error({exception})"; }
  }
}
