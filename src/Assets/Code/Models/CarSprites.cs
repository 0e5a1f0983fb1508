using com.beltelor.LORVARELGame.Purchases;
using UnityEngine;

namespace Assets.Code.Models {
  /// <summary>A car's look: its picture, the worlds it drives in and its store item.</summary>
  public class CarSprites : MonoBehaviour {
    public WorldCarType type;
    public IAP iapData;
    public Sprite icon;
  }

  /// <summary>Which worlds' cars a car belongs with.</summary>
  public enum WorldCarType { Car }

  /// <summary>Stars a car needs before it is unlocked.</summary>
  public class CarUnlockCondition : MonoBehaviour {
    public int starCount;
  }

  /// <summary>A world's part that runs after its level scene loads.</summary>
  public interface IOnLevelLoad {
    void run();
  }
}
