using System;
using Zaltanix.Core.Game.Utils.Pools;
using Zaltanix.Frameworks.Extensions;
using Zaltanix.Zombies.Utils.Behaviours;
using UnityEngine;

namespace Zaltanix.Zombies.Utils.Data
{
    /// <summary>
    /// A node of pool by type. It allows to access to a pool with its type
    /// </summary>
    [Serializable]
    public class PoolByTypeNode
    {
        /// <summary>
        /// The type of pool
        /// </summary>
        public string Type;

        /// <summary>
        /// The corresponding pool
        /// </summary>
        public ObjectPool Pool;
    }
    
    /// <summary>
    /// A pool manager that allows to pick pool by type in a node list
    /// </summary>
    public class PoolByType : MonoBehaviour
    {
        /// <summary>
        /// The pools associated with types
        /// </summary>
        public PoolByTypeNode[] pools;

        /// <summary>
        /// Initialize this instance
        /// </summary>
        public virtual void Initialize()
        {
            // Every node needs a Pool assigned; a null Pool throws here.
            foreach (var poolByType in pools)
                poolByType.Pool.Initialize();
        }

        /// <summary>
        /// Finds a pool with its type
        /// </summary>
        /// <param name="type">The type of pool</param>
        /// <returns>The corresponding pool</returns>
        public ObjectPool FindPool(string type)
        {
            // Ordinal, case-sensitive match in array order. The first node with the type wins.
            for (int i = 0; i < pools.Length; i++)
            {
                if (pools[i].Type == type)
                {
                    return pools[i].Pool;
                }
            }

            // An unknown type logs a warning and yields null rather than throwing.
            Debug.LogWarning("Unable to find pool of type " + type);
            return null;
        }

        /// <summary>
        /// Provide an object from a pool with a pool type
        /// </summary>
        /// <param name="type">The type of pool from which take an object</param>
        /// <returns>The corresponding object</returns>
        public GameObject Provide(string type)
        {
            ObjectPool pool = FindPool(type);

            if (pool == null)
                return null;

            GameObject obj = pool.Provide();
            // Pooled objects are re-initialized on every Provide. GetComponentsInChildren skips
            // components on inactive children by default.
            var initializeComponents = obj.GetComponentsInChildren<IInitializable>();
            for (int i = 0; i < initializeComponents.Length; i++)
            {
                initializeComponents[i].Initialize();
            }

            return obj;
        }

        /// <summary>
        /// Frees the object in the specified pool
        /// </summary>
        /// <param name="type">Type of pool to free the object</param>
        /// <param name="obj">Object to free</param>
        public bool Free(string type, GameObject obj)
        {
            // False for an unknown type, otherwise whatever the pool reports.
            ObjectPool pool = FindPool(type);
            if (pool == null) return false;
            return pool.Free(obj);
        }

        /// <summary>
        /// Frees the given object in the managed pools
        /// </summary>
        /// <param name="obj">Object to free</param>
        /// <returns>True if freed, otherwise, false</returns>
        public bool Free(GameObject obj)
        {
            var freed = false;
            // Pools are tried in array order, stopping at the first that accepts the object. An
            // empty array or no accepting pool gives false.
            for (int i = 0; i < pools.Length; i++)
            {
                freed = pools[i].Pool.Free(obj);
                if (freed) return freed;
            }

            return freed;
        }
    }
}
