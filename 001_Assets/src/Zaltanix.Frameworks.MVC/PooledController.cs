using System;
using UnityEngine;

namespace Zaltanix.Frameworks.MVC
{
    public class PooledController<TModel, TView> : GenericPooledController where TView : View<TModel>
    {
        public virtual TView Show(TModel model)
        {
            TView view = ProvideView();
            view.UpdateView(model);
            return view;
        }

        public TView Show(TModel model, Transform parent)
        {
            TView view = Show(model);
            view.transform.SetParent(parent, false);
            return view;
        }

        protected override TView ProvideView()
        {
            return Pool.Provide().GetComponent<TView>();
        }

        public void FreeView(TModel model)
        {
            FreeView(Find(m => Equals(m, model)));
        }

        public TView Find(Func<TModel, bool> predicate)
        {
            return Find<TModel, TView>(predicate);
        }
    }
}
