/*
 * Keeps named object pools of zombie models, hands out a model from a randomly chosen pool, and
 * takes it back into the pool whose index was returned. Initialize must run before use, and
 * callers must keep poolIndex so ReleaseZombie returns each object to its own pool.
 */
using System.Collections.Generic;
using Zaltanix.Core.Game.Utils.Pools;
using UnityEngine;

public class ZombieModelsController : MonoBehaviour
{
    [System.Serializable]
    public class ZombieModelsPool
    {
        public string ZombieName;
        public ObjectPool Pool;
    }

    public List<ZombieModelsPool> ZombieModelsPoolList;

    public void Initialize()
    {
        for (int i = 0; i < ZombieModelsPoolList.Count; i++)
        {
            ZombieModelsPoolList[i].Pool.Initialize();
        }
    }

    public GameObject GetRandomZombieModel(out int poolIndex)
    {
        // The int overload of Random.Range excludes the maximum, so the index falls in 0..Count-1;
        // an empty list gives 0, and the indexing then throws.
        poolIndex = Random.Range(0, ZombieModelsPoolList.Count);
        return ZombieModelsPoolList[poolIndex].Pool.Provide();
    }

    public void ReleaseZombie(GameObject obj, int poolIndex)
    {
        if(poolIndex < 0 || poolIndex >= ZombieModelsPoolList.Count)
        {
            Debug.LogError("Invalid index for ZombieModelsPoolList");
            return;
        }
        ZombieModelsPoolList[poolIndex].Pool.Free(obj);
    }
}
