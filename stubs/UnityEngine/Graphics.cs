// Stand-in for UnityEngine.Graphics (the Unity engine is not available outside Unity): nothing is rendered.
namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }
    }
}
