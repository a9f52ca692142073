using System.Collections.Generic;
using Billing;
using zaltanix.corebase;
using Zenject;

namespace zaltanix.inapp
{
    public class NativeInAppSystem : INativeInAppSystem, IInitializable
    {
        [Inject] private IGameStaticModel _gameStaticModel;

        private readonly Dictionary<string, NativeInApp> _nativeInApps = new Dictionary<string, NativeInApp>();

        public bool areNativeInAppsLoaded { get; private set; }

        public Dictionary<string, NativeInApp> nativeInApps
        {
            get { return _nativeInApps; }
        }

        public void Initialize()
        {
            Dictionary<string, float> referencePrices = new Dictionary<string, float>();
            foreach (string inAppId in _gameStaticModel.InApps)
            {
                InAppStaticModel inApp = _gameStaticModel.GetInApp(inAppId);
                if (inApp != null && !string.IsNullOrEmpty(inApp.sku))
                {
                    referencePrices[inApp.sku] = inApp.pseudoprice;
                }
            }

            Store.QueryProducts(referencePrices, products =>
            {
                _nativeInApps.Clear();
                foreach (StoreProduct product in products)
                {
                    _nativeInApps[product.Sku] = new NativeInApp
                    {
                        sku = product.Sku,
                        price = product.Price,
                        priceValue = product.PriceValue,
                        currencySymbol = product.CurrencySymbol
                    };
                }
                areNativeInAppsLoaded = true;
            });
        }
    }
}
