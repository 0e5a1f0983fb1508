/*
 * Turns fetched config text into a game value in two steps: Config.parseJson gives an IConfig,
 * then the given ConfigParser reads it. A JSON failure becomes a ConfigApplyError and a parser
 * failure an ApplyInitError, both carrying the config's urls.
 */
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame {
  public class ConfigParser<A> {
    public readonly Fn<IConfig, Either<ReadError, A>> parse;

    public ConfigParser(Fn<IConfig, Either<ReadError, A>> parse) { this.parse = parse; }
  }

  public static class LORVARELConfigCreator {
    /// <summary>Parses the JSON, then reads it with the parser; the error tells which step failed.</summary>
    public static Either<ApplyError, A> apply<A>(ConfigJsonWithSource cfgSrc, ConfigParser<A> parser) {
      return Config.parseJson(cfgSrc.json).fold(
        err => Either<ApplyError, A>.Left(new ConfigApplyError(err, cfgSrc.urls)),
        cfg => parser.parse(cfg).mapLeft(err => (ApplyError) new ApplyInitError(cfgSrc.urls, err))
      );
    }
  }
}
