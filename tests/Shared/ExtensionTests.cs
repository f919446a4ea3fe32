/*
 * Checks that the texture-recolouring check component, given a mask texture, a target texture and
 * three section colours, reports success and uniqueness after two frames. MaskedRenderer builds a
 * renderer whose new material shows the mask. The test then makes a second renderer share that
 * material. Finally it confirms that the mask itself was not overwritten.
 */
using extension.integrationTest;
using UnityEngine;
using Xunit;

namespace Tests.Shared
{
    public class ExtensionTests : SharedScene
    {
        private static Renderer MaskedRenderer(string name, Texture2D mask)
        {
            MeshRenderer renderer = new GameObject(name).AddComponent<MeshRenderer>();
            Material material = new Material();
            material.mainTexture = mask;
            renderer.sharedMaterial = material;
            return renderer;
        }

        [Fact]
        public void ATextureIsRecolouredBySectionsIntoItsOwnCopy()
        {
            Texture2D mask = new Texture2D(2, 2);
            // Each target pixel is what the test expects at the matching mask pixel; for example,
            // the half-green mask pixel with secondary colour (1,1,0) is expected to come out as
            // (128,128,0).
            mask.SetPixels32(new[] { new Color32(255, 0, 0, 255), new Color32(0, 128, 0, 255), new Color32(0, 0, 255, 255), new Color32(255, 255, 255, 0) });
            Texture2D target = new Texture2D(2, 2);
            target.SetPixels32(new[] { new Color32(0, 0, 255, 255), new Color32(128, 128, 0, 255), new Color32(0, 0, 255, 255), new Color32(0, 0, 255, 0) });
            Renderer mine = MaskedRenderer("Mine", mask);
            Renderer other = MaskedRenderer("Other", mask);
            // Both renderers now hold one and the same Material object, so isUnique is judged from
            // a shared starting point.
            other.sharedMaterial = mine.sharedMaterial;
            TextureRecolorSectionTest check = new GameObject("Check").AddComponent<TextureRecolorSectionTest>();
            Set(check, "target", target);
            Set(check, "myRenderer", mine);
            Set(check, "primaryColor", Color.blue);
            Set(check, "secondaryColor", new Color(1f, 1f, 0f));
            Set(check, "tertiaryColor", Color.clear);
            Set(check, "otherRenderers", new[] { other });

            Frames(2);

            Assert.True(check.doesSucceed);
            Assert.True(check.isUnique);
            // The mask's first pixel is still red, so recolouring did not write into the source
            // texture.
            Assert.Equal(new Color32(255, 0, 0, 255), mask.GetPixels32()[0]);
        }
    }
}
