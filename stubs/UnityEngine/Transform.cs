// Stands in for Unity's Transform and RectTransform: local pose, parent and children.
using System.Collections.Generic;

namespace UnityEngine {
  public partial class Transform : Component {
    internal Transform parentT;
    internal readonly List<Transform> children = new List<Transform>();

    public Vector3 localPosition { get; set; }
    public Quaternion localRotation { get; set; } = Quaternion.identity;
    public Vector3 localScale { get; set; } = Vector3.one;

    public Transform parent { get { return parentT; } }
    public Transform root { get { return parentT == null ? this : parentT.root; } }

    public Vector3 lossyScale {
      get { return parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale); }
    }

    public Vector3 position {
      get { return parentT == null ? localPosition : parentT.TransformPoint(localPosition); }
      set { localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
    }

    public Quaternion rotation {
      get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
      set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
    }

    public Vector3 localEulerAngles {
      get { return localRotation.eulerAngles; }
      set { localRotation = Quaternion.Euler(value); }
    }

    public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

    public Vector3 InverseTransformPoint(Vector3 p) {
      var s = lossyScale;
      var v = Quaternion.Inverse(rotation) * (p - position);
      return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
    }

    public void SetParent(Transform p, bool worldPositionStays) {
      var pos = position;
      var rot = rotation;
      parentT?.children.Remove(this);
      parentT = p;
      if (p != null) {
        p.children.Add(this);
        if (p.gameObject.sceneData != gameObject.sceneData) Engine.moveToScene(gameObject, p.gameObject.sceneData);
      }
      // In this stub, worldPositionStays restores only position and rotation; Unity's SetParent
      // also changes localScale so that the world scale stays the same.
      if (worldPositionStays) { position = pos; rotation = rot; }
      Engine.refresh(gameObject);
    }

    public void SetSiblingIndex(int index) {
      var list = parentT != null ? parentT.children : null;
      if (list == null) return;
      list.Remove(this);
      list.Insert(System.Math.Max(0, System.Math.Min(index, list.Count)), this);
    }

    public void Rotate(float xAngle, float yAngle, float zAngle) { localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle); }

    public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }
  }

  public class RectTransform : Transform {
    public Vector2 sizeDelta { get; set; }
    public Vector2 anchoredPosition {
      // Here this is simply the x and y of localPosition, with no anchors or pivot involved,
      // unlike Unity's RectTransform.
      get { return localPosition; }
      set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
    }
  }
}
