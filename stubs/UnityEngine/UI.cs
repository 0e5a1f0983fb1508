// Stands in for Unity's UnityEngine.UI components; their state is serialized so clones keep it.
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
  public abstract class Graphic : UIBehaviour {
    [field: SerializeField] public Color color { get; set; } = Color.white;
  }

  public abstract class MaskableGraphic : Graphic { }

  public class Image : MaskableGraphic {
    [field: SerializeField] public Sprite sprite { get; set; }
    [field: SerializeField] public float fillAmount { get; set; } = 1;
  }

  public class Text : MaskableGraphic {
    [field: SerializeField] public string text { get; set; } = "";
  }

  public class RawImage : MaskableGraphic { }

  public class Selectable : UIBehaviour { }

  public class Slider : Selectable {
    [SerializeField] float m_Value;
    /// <summary>
    /// This stub always clamps to 0..1; Unity's Slider clamps to its minValue and maxValue, which
    /// default to 0 and 1 but can be changed.
    /// </summary>
    public float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
  }

  public class InputField : Selectable {
    [field: SerializeField] public string text { get; set; } = "";
  }

  public abstract class BaseMeshEffect : UIBehaviour { }

  public class Shadow : BaseMeshEffect {
    [field: SerializeField] public Vector2 effectDistance { get; set; } = new Vector2(1, -1);
    [field: SerializeField] public bool useGraphicAlpha { get; set; } = true;
  }

  public class Outline : Shadow { }
}
