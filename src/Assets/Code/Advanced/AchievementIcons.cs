using UnityEngine;

namespace Assets.Code.Advanced {
  /// <summary>The icons of the level goals, by achievement type.</summary>
  public class AchievementIcons : MonoBehaviour {
    [SerializeField] Sprite[] byType;
    public Sprite levelFinished, perfect;

    public Sprite iconByType(WorldBinding.AchievementType type) => byType[(int) type];
  }
}
