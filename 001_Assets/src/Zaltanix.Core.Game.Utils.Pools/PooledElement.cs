using System;
using UnityEngine;

namespace Zaltanix.Core.Game.Utils.Pools
{
    [Serializable]
    public class PooledElement
    {
        public GameObject SceneObject;
        public bool IsUsed;
    }
}
