using UnityEngine;

namespace Zaltanix.Frameworks.MVC
{
    public interface IUpdatableView
    {
        GameObject GameObject { get; }

        IModel BaseModel { get; }

        void UpdateView(IModel model);

        void Clean();
    }
}
