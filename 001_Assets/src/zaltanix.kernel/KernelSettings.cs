using System.Collections.Generic;
using UnityEngine;

namespace zaltanix.kernel
{
    public class KernelSettings : ScriptableObject
    {
        public List<SceneModel> scenes = new List<SceneModel>();
        public int firstSceneId = 1;

        public SceneModel GetSceneById(int id)
        {
            return scenes.Find(scene => scene.id == id);
        }
    }
}
