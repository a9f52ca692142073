using UnityEngine;
using Zenject;

namespace Zaltanix.Frameworks.MVC
{
    public class MonoController<TModel, TView> : MonoBehaviour where TView : View<TModel>
    {
        #region Inspector
        public TView ViewPrefab;
        public Transform ViewParent;
        #endregion

        [Inject] private DiContainer _container;

        public TView View { get; private set; }

        public virtual void Initialize()
        {
            if (View == null)
            {
                View = ProvideView();
            }
        }

        public virtual TView Show(TModel model)
        {
            if (View == null)
            {
                View = ProvideView();
            }
            View.gameObject.SetActive(true);
            View.UpdateView(model);
            return View;
        }

        public virtual TView Show(TModel model, Transform parent)
        {
            if (View == null)
            {
                View = ProvideView();
            }
            View.transform.SetParent(parent, false);
            return Show(model);
        }

        public virtual void FreeView()
        {
            if (View == null || !View.gameObject.activeSelf)
            {
                return;
            }
            View.Clean();
            View.gameObject.SetActive(false);
        }

        protected virtual TView ProvideView()
        {
            Transform parent = ViewParent != null ? ViewParent : transform;
            return _container != null ? _container.InstantiatePrefabForComponent<TView>(ViewPrefab, parent) : Instantiate(ViewPrefab, parent);
        }
    }
}
