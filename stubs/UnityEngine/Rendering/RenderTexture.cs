// Stand-in for Unity's UnityEngine.RenderTexture: a texture a camera could render into; holds its size only.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
        }
    }
}
