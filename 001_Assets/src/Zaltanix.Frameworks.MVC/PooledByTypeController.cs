using UnityEngine;
using Zaltanix.Core.Game.Utils.Pools;

namespace Zaltanix.Frameworks.MVC
{
    public class PooledByTypeController : MonoBehaviour
    {
        public PoolByTypeNode[] Pools;

        public virtual void Initialize()
        {
            foreach (PoolByTypeNode node in Pools)
            {
                node.Pool.Initialize();
            }
        }

        public GenericPooledController FindPool(string type)
        {
            foreach (PoolByTypeNode node in Pools)
            {
                if (node.Type == type)
                {
                    return node.Pool;
                }
            }
            Debug.LogWarning("Unable to find pool of type " + type);
            return null;
        }

        public IUpdatableView Show(string type, IModel model)
        {
            GenericPooledController pool = FindPool(type);
            return pool == null ? null : pool.Show(model);
        }

        public void FreeView(IUpdatableView view)
        {
            foreach (PoolByTypeNode node in Pools)
            {
                if (node.Pool.Contains(view))
                {
                    node.Pool.FreeView(view);
                    return;
                }
            }
        }

        public void FreeView(IModel model)
        {
            foreach (PoolByTypeNode node in Pools)
            {
                foreach (PooledElement element in node.Pool.Pool.pooledElements.ToArray())
                {
                    IUpdatableView view = element.IsUsed && element.SceneObject != null ? element.SceneObject.GetComponent<IUpdatableView>() : null;
                    if (view != null && ReferenceEquals(view.BaseModel, model))
                    {
                        node.Pool.FreeView(view);
                        return;
                    }
                }
            }
        }

        public void FreeAll()
        {
            foreach (PoolByTypeNode node in Pools)
            {
                node.Pool.FreeAll();
            }
        }
    }
}
