using UnityEngine;

namespace Zaltanix.Frameworks.MVC
{
    public abstract class View<TModel> : MonoBehaviour, IUpdatableView
    {
        public TModel Model { get; protected set; }

        public GameObject GameObject
        {
            get { return gameObject; }
        }

        public IModel BaseModel
        {
            get { return Model as IModel; }
        }

        public virtual void UpdateView(TModel model)
        {
            Model = model;
            Show(model);
        }

        void IUpdatableView.UpdateView(IModel model)
        {
            UpdateView((TModel) model);
        }

        protected abstract void Show(TModel model);

        public virtual void Clean()
        {
        }
    }
}
