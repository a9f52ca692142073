using UnityEngine;

namespace Zaltanix.Core.Game.AssetsProviders
{
    public interface IAssetProvider
    {
        T ProvideResourceByName<T>(string name, CleanType cleanType = CleanType.None) where T : Object;
    }
}
