namespace com.beltelor.LORVARELGame.BuildTools {
  /// <summary>The app parts (SDKs and modules) a build can hold; AppPartTypeExts names each.</summary>
  public enum AppPartType {
    AdMob, Vungle, RevMob, UnityAds, AdBuddiz, Chartboost, AdColony, InMobi, AppLovin, OGury, MoPub,
    PrimeIAP, StartApp, Supersonic, Smaato, Batch, OpenIAB, Superawesome, Inlocomedia, WapStart, Kidoz,
    Inneractive, Wildtangent, Giftiz, Prime31MenuItem, GooglePlayServices, LORVARELGameStandardAds,
    LORVARELGameStandardAppodealAds, LORVARELGameStandardSharedAds, LORVARELGameAds, LORVARELGameConfig,
    LORVARELGame, Appodeal, Firebase
  }
}
