using System;
using UnityEngine;
using Zaltanix.Core.Game.Utils.Pools;

namespace Zaltanix.Frameworks.MVC
{
    public class GenericPooledController : MonoBehaviour
    {
        public ObjectPool Pool;

        public virtual void Initialize()
        {
            Pool.Initialize();
        }

        public IUpdatableView Show(IModel model)
        {
            IUpdatableView view = ProvideView();
            view.UpdateView(model);
            return view;
        }

        protected virtual IUpdatableView ProvideView()
        {
            return Pool.Provide().GetComponent<IUpdatableView>();
        }

        internal bool Contains(IUpdatableView view)
        {
            return view != null && Pool.pooledElements.Exists(e => e.IsUsed && e.SceneObject == view.GameObject);
        }

        public void FreeView(IUpdatableView view)
        {
            if (!Contains(view))
            {
                return;
            }
            view.Clean();
            Pool.Free(view.GameObject);
        }

        public void FreeAll()
        {
            foreach (PooledElement element in Pool.pooledElements.ToArray())
            {
                if (element.IsUsed && element.SceneObject != null)
                {
                    FreeView(element.SceneObject.GetComponent<IUpdatableView>());
                }
            }
        }

        public TView Find<TModel, TView>(Func<TModel, bool> predicate) where TView : View<TModel>
        {
            foreach (PooledElement element in Pool.pooledElements)
            {
                if (!element.IsUsed || element.SceneObject == null)
                {
                    continue;
                }
                TView view = element.SceneObject.GetComponent<TView>();
                if (view != null && view.Model != null && predicate(view.Model))
                {
                    return view;
                }
            }
            return null;
        }
    }
}
