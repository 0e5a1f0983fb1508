// Stands in for spine-unity's skeleton components (nothing is drawn) and its mesh generation.
using System;
using Spine.Unity.MeshGeneration;
using UnityEngine;

namespace Spine.Unity {
  [AttributeUsage(AttributeTargets.Field)]
  public class SpineAnimation : Attribute { }

  public interface ISkeletonAnimation { }

  public delegate void UpdateBonesDelegate(ISkeletonAnimation animated);

  // The asset a skeleton is made from on Awake (serialized, so clones share it).
  public class SkeletonDataAsset : UnityEngine.Object {
    public SkeletonData skeletonData = new SkeletonData();
  }

  public class SkeletonRenderer : MonoBehaviour {
    public SkeletonDataAsset skeletonDataAsset;
    [NonSerialized] public Skeleton skeleton;

    public class SmartMesh {
      public class Instruction {
        public int vertexCount;
        public ExposedList<Attachment> attachments = new ExposedList<Attachment>();
        public ExposedList<SubmeshInstruction> submeshInstructions = new ExposedList<SubmeshInstruction>();
      }
    }

    public delegate void InstructionDelegate(SmartMesh.Instruction instruction);

    // With a subscriber, the mesh of the shown attachments (a quad each) is built by it instead.
    public event InstructionDelegate GenerateMeshOverride;

    public Skeleton Skeleton { get { return skeleton; } }

    void Awake() { if (skeletonDataAsset) skeleton = new Skeleton(skeletonDataAsset.skeletonData); }

    void LateUpdate() {
      if (GenerateMeshOverride == null || skeleton == null) return;
      var instruction = new SmartMesh.Instruction();
      foreach (var slot in skeleton.Slots)
        if (slot.attachment != null) instruction.attachments.Add(slot.attachment);
      instruction.vertexCount = instruction.attachments.Count * 4;
      instruction.submeshInstructions.Add(new SubmeshInstruction());
      GenerateMeshOverride(instruction);
    }
  }

  public class SkeletonAnimation : SkeletonRenderer, ISkeletonAnimation {
    public float timeScale = 1;
    // The looping animation; nothing is animated here.
    [field: SerializeField] public string AnimationName { get; set; }

    public event UpdateBonesDelegate UpdateComplete;

    void Update() { if (skeleton != null) UpdateComplete?.Invoke(this); }
  }
}

namespace Spine.Unity.MeshGeneration {
  public class SubmeshInstruction { }

  public class SubmeshedMeshInstruction {
    public int vertexCount;
    public ExposedList<Attachment> attachmentList = new ExposedList<Attachment>();
    public ExposedList<SubmeshInstruction> submeshInstructions = new ExposedList<SubmeshInstruction>();
  }

  public struct MeshAndMaterials {
    public Mesh mesh;
    public Material[] materials;
  }

  // One mesh, reused on each call, and a material slot per submesh.
  public class ArraysSubmeshedMeshGeneratorUV2 {
    readonly Mesh mesh = new Mesh();

    public bool PremultiplyVertexColors { get; set; } = true;

    public MeshAndMaterials GenerateMesh(SubmeshedMeshInstruction instruction) {
      return new MeshAndMaterials {mesh = mesh, materials = new Material[instruction.submeshInstructions.Count]};
    }
  }
}
