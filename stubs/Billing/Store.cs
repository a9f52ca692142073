// Stand-in for the app-store billing service (Google Play Billing / App Store purchases need a device and a store account): it lists the products asked for and answers every purchase unpaid, unless a test's own call to Pay(sku) has paid for that purchase first; Verify tells the game server whether it issued a receipt as paid for a product.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Billing
{
    public class StoreProduct
    {
        public string Sku;
        public string Price;
        public float PriceValue;
        public string CurrencySymbol;
        public string CurrencyCode;
    }

    public class StorePurchase
    {
        public string Sku;
        public bool Paid;
        public string Receipt;
    }

    public static class Store
    {
        private static readonly Dictionary<string, int> _paidPurchases = new Dictionary<string, int>();
        private static readonly Dictionary<string, string> _receipts = new Dictionary<string, string>();
        private static int _orders;

        public static void QueryProducts(IDictionary<string, float> referencePrices, Action<List<StoreProduct>> onDone)
        {
            List<StoreProduct> products = new List<StoreProduct>();
            foreach (KeyValuePair<string, float> entry in referencePrices)
            {
                products.Add(new StoreProduct
                {
                    Sku = entry.Key,
                    PriceValue = entry.Value,
                    Price = "$" + entry.Value.ToString("0.00", CultureInfo.InvariantCulture),
                    CurrencySymbol = "$",
                    CurrencyCode = "USD"
                });
            }
            onDone?.Invoke(products);
        }

        public static void Pay(string sku)
        {
            int count;
            _paidPurchases.TryGetValue(sku, out count);
            _paidPurchases[sku] = count + 1;
        }

        public static void Purchase(string sku, Action<StorePurchase> onDone)
        {
            StorePurchase purchase = new StorePurchase { Sku = sku };
            int count;
            if (sku != null && _paidPurchases.TryGetValue(sku, out count) && count > 0)
            {
                _paidPurchases[sku] = count - 1;
                purchase.Paid = true;
                purchase.Receipt = "ORDER-" + (++_orders).ToString(CultureInfo.InvariantCulture) + ":" + sku;
                _receipts[purchase.Receipt] = sku;
            }
            UnityEngine.Debug.Log("Store: purchase of " + sku + (purchase.Paid ? " paid, receipt " + purchase.Receipt : " not paid"));
            onDone?.Invoke(purchase);
        }

        public static bool Verify(string sku, string receipt)
        {
            string paidSku;
            return receipt != null && _receipts.TryGetValue(receipt, out paidSku) && paidSku == sku;
        }
    }
}
