using Assets.Code.Screens;

namespace Assets.Code.GameType {
  /// <summary>The Pony edition: the pony customise screen.</summary>
  public class DataForGameTypePony : DataForGameType {
    public PonyCustomizeScreen ponyScreenPrefab;
  }
}
