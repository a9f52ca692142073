/*
 * Camera post-process that blurs the frame. It downsamples the source by a power of two, runs the
 * blur material over the result the set number of times, and copies the last result to the
 * destination.
 */
using UnityEngine;
using Zaltanix.Zombies.ImageEffects;

namespace Zaltanix.Zombies.ImageEffects
{
    public class BlurEffect : MonoBehaviour
    {
        public Material blurMaterial;

        [Range(0, 10)]
        public int iterations;

        [Range(0, 4)]
        public int downResolution;

        private void OnRenderImage(RenderTexture src, RenderTexture dst)
        {
            // Each shift halves a side: downResolution 2 turns 1920×1080 into 480×270.
            var width = src.width >> downResolution;
            var height = src.height >> downResolution;

            var tempDst = RenderTexture.GetTemporary(width, height);
            Graphics.Blit(src, tempDst);

            for (var i = 0; i < iterations; ++i)
            {
                var rt = RenderTexture.GetTemporary(width, height);
                Graphics.Blit(tempDst, rt, blurMaterial);
                // Each pass releases the texture it read from, so only one temporary is held when
                // the loop ends.
                RenderTexture.ReleaseTemporary(tempDst);
                tempDst = rt;
            }

            Graphics.Blit(tempDst, dst);
            RenderTexture.ReleaseTemporary(tempDst);
        }
    }
}
