/*
 * Sells in-app products through the BazaarIAB plugin and applies what is bought. Awake builds
 * Products from DatabaseManager's store data, reading DatabaseManager.Instance, so that must
 * already exist. SkuCkeck queries the plugin's inventory for those ids. Purchase asks the plugin
 * to buy one product. On success, PurchaseSucceeded credits coins for a matching currency pack,
 * marks the no-ads item bought, counts the purchase, saves PlayerPrefs and tells an open shop
 * page.
 */
using System;
using System.Linq;
using BazaarPlugin;
using UnityEngine;
using UnityEngine.Events;

public class IAPManager : MonoBehaviour
{
    public static IAPManager Instance;

    public enum Store
    {
        Bazaar,
        GooglePlay,
        Myket
    }

    public Store store;

    [Serializable]
    public class Product
    {
        public string productId;
    }

    public Product[] Products { get; private set; }

    void Awake()
    {
        Instance = this;
        DatabaseManager.StoreClass storeData = DatabaseManager.Instance.Store;
        // The list holds every currency pack id in store order, followed by the no-ads id as the
        // last entry.
        Products = storeData.currencyPackItems.Select(item => item.itemId).Append(storeData.noAdsItem.itemId)
            .Select(id => new Product { productId = id }).ToArray();
    }

    public void SkuCkeck(UnityAction action)
    {
        // The inventory result is dropped, and action runs once the plugin answers, whatever the
        // answer holds.
        BazaarIAB.QueryInventory(Products.Select(product => product.productId).ToArray(), skus => action());
    }

    public string GetStorAddress()
    {
        // store comes from the inspector. Bazaar and any other value that is not one of the two
        // named cases take the default address.
        switch (store)
        {
            case Store.GooglePlay:
                return "https://play.google.com/store/apps/details?id=" + Application.identifier;
            case Store.Myket:
                return "https://myket.ir/app/" + Application.identifier;
            default:
                return "https://cafebazaar.ir/app/" + Application.identifier;
        }
    }

    public void Purchase(string productId)
    {
        // Only a success is applied. A failure just logs the plugin's error text.
        BazaarIAB.PurchaseProduct(productId, purchase => PurchaseSucceeded(purchase.ProductId),
            error => Debug.Log("IAP failed: " + error));
    }

    void PurchaseSucceeded(string productId)
    {
        DatabaseManager databaseManager = DatabaseManager.Instance;
        // The loop does not stop at a match, so two packs sharing an id would each credit their
        // coins.
        foreach (var item in databaseManager.Store.currencyPackItems)
        {
            if (item.itemId == productId)
            {
                databaseManager.CurrencyProfile.Coin.AddValue(item.currencyCount, AnalyticsManager.ResourceItems.Store, AnalyticsManager.ResourceID.CoinPack);
            }
        }

        if (databaseManager.Store.noAdsItem.itemId == productId)
        {
            databaseManager.Store.noAdsItem.Bought();
        }

        databaseManager.Store.SaveIAPCount(productId);
        databaseManager.Profile.SetIAPCounter();
        // Flushes to disk whatever the steps above stored in PlayerPrefs, so a quit right after a
        // purchase keeps it.
        PlayerPrefs.Save();
        Debug.Log("IAP paid: " + productId);
        // Unity's bool check is false when the shop page is absent or destroyed, so the purchase
        // still counts without it.
        if (Menu_Shop.Instance)
        {
            Menu_Shop.Instance.PurchaseDone();
        }
    }
}
