// Stands in for the Cafe Bazaar billing plug-in (namespace BazaarPlugin): the product query and the purchase that
// IAPManager makes. No store is reachable here: the query knows no product and every purchase answers unpaid.
// Only a test's own call (BazaarIAB.StoreTestPaid = true) makes a purchase answer paid.
using System;
using System.Collections.Generic;

namespace BazaarPlugin
{
    public class BazaarSkuInfo
    {
    }

    public class BazaarPurchase
    {
        public string ProductId;
    }

    public static class BazaarIAB
    {
        public static bool StoreTestPaid;

        public static void QueryInventory(string[] skus, Action<List<BazaarSkuInfo>> done)
        {
            done(new List<BazaarSkuInfo>());
        }

        public static void PurchaseProduct(string sku, Action<BazaarPurchase> succeeded, Action<string> failed)
        {
            if (StoreTestPaid)
            {
                succeeded(new BazaarPurchase { ProductId = sku });
            }
            else
            {
                failed("purchase of " + sku + " not paid");
            }
        }
    }
}
