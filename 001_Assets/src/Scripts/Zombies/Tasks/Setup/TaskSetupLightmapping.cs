/*
 * Appends a serialized pair of color and direction lightmaps to the scene's lightmap list unless
 * an identical pair is already there, then completes at once.
 */
using UnityEngine;

namespace Zaltanix.Zombies.Tasks
{
    public class TaskSetupLightmapping : zaltanix.taskmanager.Task
    {
        [SerializeField]
        private Texture2D _lightmapColorTexture;

        [SerializeField]
        private Texture2D _lightmapDirectionTexture;

        protected override void DoStart()
        {
            var lightmap = new LightmapData
            {
                lightmapColor = _lightmapColorTexture,
                lightmapDir = _lightmapDirectionTexture
            };

            if (!HasLightmap(lightmap))
            {
                AddLightmap(lightmap);
            }

            Complete();
        }

        private bool HasLightmap(LightmapData lightmapData)
        {
            var lightmaps = LightmapSettings.lightmaps;

            foreach (LightmapData lightmap in lightmaps)
            {
                // Both textures must match, compared as Unity object references.
                if (lightmap.lightmapColor == lightmapData.lightmapColor && lightmap.lightmapDir == lightmapData.lightmapDir)
                {
                    return true;
                }
            }

            return false;
        }

        private void AddLightmap(LightmapData lightmap)
        {
            var baseLightmaps = LightmapSettings.lightmaps;
            // A new array one element longer is needed. With 2 existing lightmaps the copy has 3
            // entries and the new one lands at index 2, then the whole array is assigned back.
            var appendedLightmaps = new LightmapData[baseLightmaps.Length + 1];
            System.Array.Copy(LightmapSettings.lightmaps, appendedLightmaps, baseLightmaps.Length);
            appendedLightmaps[appendedLightmaps.Length - 1] = lightmap;
            LightmapSettings.lightmaps = appendedLightmaps;
        }
    }
}
