/*
 * Takes over a Spine animation's mesh generation and builds the mesh with a submeshed generator
 * that leaves vertex colors unpremultiplied. The resulting mesh and materials go to this object's
 * MeshFilter and MeshRenderer. PonySkin calls setAnimation on every apply; when the animation
 * differs from the previous one, this moves the override hook to it and enables the renderer.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Functional;
using Spine.Unity;
using Spine.Unity.MeshGeneration;
using UnityEngine;
using F = com.beltelor.LORVARELLib.Functional.F;

namespace Assets.Code.Pony {
  public class PonySkinHelper : MonoBehaviour, IMB_Awake {
    private readonly Lazy<MeshFilter> mf;
    private readonly Lazy<MeshRenderer> mr;
    private SubmeshedMeshInstruction submeshInstructions;
    private SkeletonAnimation previousAnim;
    private ArraysSubmeshedMeshGeneratorUV2 generator;
    
    private PonySkinHelper() {
      // Each component is looked up on first use and then reused.
      this.mf = F.lazy(this.GetComponent<MeshFilter>);
      this.mr = F.lazy(this.GetComponent<MeshRenderer>);
    }

    public void Awake() {
      this.submeshInstructions = new SubmeshedMeshInstruction();
      this.generator = new ArraysSubmeshedMeshGeneratorUV2 {
        PremultiplyVertexColors = false
      };
    }

    public void meshGenerate(SkeletonRenderer.SmartMesh.Instruction instruction) {
      submeshInstructions.vertexCount = instruction.vertexCount;
      // The lists are cleared and refilled instead of replaced, so one instruction object serves
      // every frame.
      submeshInstructions.attachmentList.Clear(true);
      submeshInstructions.attachmentList.AddRange(instruction.attachments);
      submeshInstructions.submeshInstructions.Clear(true);
      submeshInstructions.submeshInstructions.AddRange(instruction.submeshInstructions);
      var meshAndMaterials = generator.GenerateMesh(submeshInstructions);
      this.mf.get.mesh = meshAndMaterials.mesh;
      this.mr.get.sharedMaterials = meshAndMaterials.materials;
    }

    public void setAnimation(SkeletonAnimation anim) {
      // Calling again with the same animation adds nothing, so the handler never subscribes twice
      // to one animation.
      if (this.previousAnim != null) {
        if (this.previousAnim != anim) {
          this.previousAnim.GenerateMeshOverride -= this.meshGenerate;
          anim.GenerateMeshOverride += this.meshGenerate;
          this.mr.get.enabled = true;
        }
      } else {
        anim.GenerateMeshOverride += this.meshGenerate;
        this.mr.get.enabled = true;
      }
      this.previousAnim = anim;
    }
  }
}
