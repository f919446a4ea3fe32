/*
 * Waits out a delay, then recolors this object's renderer's main texture once and records two
 * results for a test to assert on. The first is whether every pixel matches a target texture
 * within one unit per channel. The second is whether the resulting material and texture differ
 * from those of the other listed renderers. The check runs on the first Update after the delay
 * goes negative, and a flag keeps it from ever running again.
 */
using UnityEngine;

namespace extension.integrationTest
{
  public class TextureRecolorSectionTest : MonoBehaviour
  {
    [SerializeField] private float delay;
    [SerializeField] [Tooltip("The pixels of the recolored texture for this object will be compared to this target for equality.")] private Texture2D target;
    [SerializeField][Tooltip("Assumed to have a texture of the same dimensions as target.")] private Renderer myRenderer;
    [SerializeField][Tooltip("All three of these could be set to alpha = 0 to ignore.")] private Color primaryColor;
    [SerializeField]private Color secondaryColor;
    [SerializeField]private Color tertiaryColor;
    [SerializeField] private bool shouldBlend;
    [SerializeField] private bool shouldBright = true;
    [SerializeField][Tooltip("For comparing instance IDs, to ensure that they are clones.")] private Renderer[] otherRenderers;
    [SerializeField] public bool doesSucceed;
    [SerializeField] public bool isUnique;

    /// <summary>
    /// Set after the single check so that later frames neither recolor again nor overwrite the
    /// results.
    /// </summary>
    private bool hasRun;

    public void Update()
    {
      delay -= UnityEngine.Time.deltaTime;
      if (delay < 0f && !hasRun)
      {
        myRenderer.RecolorMainTexture(primaryColor, secondaryColor, tertiaryColor, shouldBlend, shouldBright);
        Texture2D recoloredTexture = myRenderer.material.mainTexture as Texture2D;
        Color32[] recolorPixels = recoloredTexture.GetPixels32();
        Color32[] targetPixels = target.GetPixels32();
        doesSucceed = true;
        for (int i = 0; i < recolorPixels.Length; ++i)
        {
          // Channels are byte values, so a difference of one per channel is tolerated; for example
          // 200 against 201 passes, but 200 against 202 fails.
          if (Mathf.Abs(recolorPixels[i].r - targetPixels[i].r) > 1 ||
              Mathf.Abs(recolorPixels[i].g - targetPixels[i].g) > 1 ||
              Mathf.Abs(recolorPixels[i].b - targetPixels[i].b) > 1 ||
              Mathf.Abs(recolorPixels[i].a - targetPixels[i].a) > 1)
          {
            doesSucceed = false;
          }
        }

        // With no other renderers listed the result is false rather than vacuously true.
        isUnique = otherRenderers.Length > 0;
        for (int i = 0; i < otherRenderers.Length; i++)
        {
          if (myRenderer.material.GetInstanceID() == otherRenderers[i].material.GetInstanceID() ||
              recoloredTexture.GetInstanceID() == otherRenderers[i].material.mainTexture.GetInstanceID())
          {
            isUnique = false;
          }
        }

        hasRun = true;
      }
    }
  }
}
