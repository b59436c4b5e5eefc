/*
 * Card for one power-up type, set in the inspector. GetItem finds that type's record in
 * DatabaseManager.Instance.powerUp.items. Init fills the icon, texts, price and lock from the
 * record, and wires the button to buy one and then rerun Init. Buy is static and also used by
 * UIShopItem. It refuses locked items and purchases the player can't afford, and otherwise spends
 * coins, adds one power-up, plays a sound and reports the purchase.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPowerUpItem : MonoBehaviour
{
    [SerializeField]
    private DatabaseManager.PowerUp.typePowerUp type;

    [SerializeField]
    private Button button;
    [SerializeField]
    private Image icon;
    [SerializeField]
    private Text txtName;
    [SerializeField]
    private Text txtDescription;
    [SerializeField]
    private Text txtRepository;
    [SerializeField]
    private Text txtCapacity;
    [SerializeField]
    private Text txtPrice;
    [SerializeField]
    private GameObject lockRoot;

    public void Init()
    {
        DatabaseManager.PowerUp.Item item = GetItem(type);
        icon.sprite = item.sprit;
        txtName.text = item.GetName;
        // Grenade and Health have their own descriptions, and every other type gets the artillery
        // text.
        txtDescription.text = type == DatabaseManager.PowerUp.typePowerUp.Grenade ? UIHelper.Instance.textPowerupDescriptionGrenade.GetText() :
            type == DatabaseManager.PowerUp.typePowerUp.Health ? UIHelper.Instance.textPowerupDescriptionHealth.GetText() : UIHelper.Instance.textPowerupDescriptionArtillary.GetText();
        // The localized texts are format strings, and their placeholders take the repository
        // count, then the active value and current level capacity.
        txtRepository.text = string.Format(UIHelper.Instance.textPowerupRepository.GetText(), item.Repository);
        txtCapacity.text = string.Format(UIHelper.Instance.textPowerupCapacityLevel.GetText(), item.GetActiveValue, item.GetCurrentLevelcapacity);
        txtPrice.text = StringHelpers.MoneyFormat(item.GetPrice);
        lockRoot.SetActive(!item.Unlocked);

        // Rerunning Init after Buy redraws the counts. Clearing the listeners first stops each
        // rerun from adding a second handler, which would buy twice per click.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() =>
        {
            Buy(type);
            Init();
        });
    }

    public static DatabaseManager.PowerUp.Item GetItem(DatabaseManager.PowerUp.typePowerUp type)
    {
        // Returns the first record with the type. With none, Array.Find gives the element type's
        // default.
        return System.Array.Find(DatabaseManager.Instance.powerUp.items, item => item.type == type);
    }

    /// <summary>
    /// Buys one power-up of this type with coins
    /// </summary>
    public static void Buy(DatabaseManager.PowerUp.typePowerUp type)
    {
        DatabaseManager databaseManager = DatabaseManager.Instance;
        DatabaseManager.PowerUp.Item item = GetItem(type);
        // Locked power-ups play the lock sound and show the stars still needed, without touching
        // coins.
        if (!item.Unlocked)
        {
            AudioManager.Instance.SFX.PlayLockItem();
            UIHelper.Instance.ShowPopUpLockPowerUp(item.GetNowNeededStar());
            return;
        }
        // A balance equal to the price is enough. For example, 500 coins with a price of 500 buys
        // it and leaves 0.
        if (databaseManager.CurrencyProfile.Coin.Value < item.GetPrice)
        {
            UIHelper.Instance.ShowPopUpNoMony();
            return;
        }
        // A negative amount deducts the price, and the analytics source and ID travel with the
        // change.
        databaseManager.CurrencyProfile.Coin.AddValue(-item.GetPrice, AnalyticsManager.ResourceItems.PowerUp, GetAnalyticID(type));
        databaseManager.powerUp.Add(type, 1);
        AudioManager.Instance.SFX.PlayBuyItem();
        AnalyticsManager.Instance.EventPowerupBuy(type, 1);
    }

    /// <summary>
    /// Grenade and Health map to their own IDs, and any other type falls back to Artillary.
    /// </summary>
    static AnalyticsManager.ResourceID GetAnalyticID(DatabaseManager.PowerUp.typePowerUp type)
    {
        switch (type)
        {
            case DatabaseManager.PowerUp.typePowerUp.Grenade:
                return AnalyticsManager.ResourceID.Grenade;
            case DatabaseManager.PowerUp.typePowerUp.Health:
                return AnalyticsManager.ResourceID.HealthKit;
            default:
                return AnalyticsManager.ResourceID.Artillary;
        }
    }
}
