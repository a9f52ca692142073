using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zaltanix.Zombies.Lightmaping
{
    public class PrefabLightmapData : MonoBehaviour
    {
        [Serializable]
        public struct RendererInfo
        {
            public Renderer renderer;
            public int lightmapIndex;
            public Vector4 lightmapOffsetScale;
        }

        #region Inspector
        [SerializeField] private RendererInfo[] _rendererInfos = new RendererInfo[0];
        [SerializeField] private Texture2D[] _lightmaps = new Texture2D[0];
        #endregion

        public void Apply()
        {
            List<LightmapData> combined = new List<LightmapData>(LightmapSettings.lightmaps);
            int[] sceneIndices = new int[_lightmaps.Length];

            for (int i = 0; i < _lightmaps.Length; i++)
            {
                int found = combined.FindIndex(data => data != null && data.lightmapColor == _lightmaps[i]);
                if (found < 0)
                {
                    combined.Add(new LightmapData { lightmapColor = _lightmaps[i] });
                    found = combined.Count - 1;
                }
                sceneIndices[i] = found;
            }

            LightmapSettings.lightmaps = combined.ToArray();

            foreach (RendererInfo info in _rendererInfos)
            {
                if (info.renderer == null)
                {
                    continue;
                }
                bool known = info.lightmapIndex >= 0 && info.lightmapIndex < sceneIndices.Length;
                info.renderer.lightmapIndex = known ? sceneIndices[info.lightmapIndex] : info.lightmapIndex;
                info.renderer.lightmapScaleOffset = info.lightmapOffsetScale;
            }
        }
    }
}
