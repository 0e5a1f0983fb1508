using Spine;
using UnityEngine;

namespace Assets.Code.Spine {
  public static class SpineAttachmentMaterial {
    /// <summary>The attachment is drawn with this material from now on (its region's renderer object).</summary>
    public static void attachmentUpdateMaterial(Attachment attachment, Material material) {
      attachment.RendererObject = material;
    }
  }
}
