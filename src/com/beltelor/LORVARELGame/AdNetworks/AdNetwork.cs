/*
 * Names every ad network the game knows of; providers are keyed by these values, and the
 * forced-init config lists them.
 */
namespace com.beltelor.LORVARELGame.AdNetworks {
  public enum AdNetwork {
    AdBuddiz, AdColony, AdMob, Appodeal, UnityAds, AppLovin, Chartboost, iAd, InMobi, Inneractive,
    RevMob, Vungle, MoPub, StartApp, Supersonic, Smaato, OGury, SuperAwesome, SuperAwesomeVideo,
    SupersonicVideo, InLocoMedia, Kidoz, AgeQuestion, TestNetwork, Wildtangent
  }
}
