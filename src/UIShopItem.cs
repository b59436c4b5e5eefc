/*
 * Shop card that sells either a coin pack, chosen by index into Store.currencyPackItems, or a
 * power-up type, according to the inspector's item type. Init fills the title and price for that
 * kind and wires the button to BtnBuy. Coin packs go to IAPManager as a purchase of the pack's
 * item ID. Power-ups are bought with coins through UIPowerUpItem.Buy, which handles locks, missing
 * funds, sounds and analytics itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIShopItem : MonoBehaviour
{
    public enum ItemType { CoinPack, PowerUp }

    [SerializeField]
    private ItemType itemType;
    [SerializeField]
    private int coinPackIndex;
    [SerializeField]
    private DatabaseManager.PowerUp.typePowerUp powerUpType;

    [SerializeField]
    private Button button;
    [SerializeField]
    private Text txtTitle;
    [SerializeField]
    private Text txtPrice;

    public void Init()
    {
        if (itemType == ItemType.CoinPack)
        {
            DatabaseManager.StoreClass.CurrencyPackItem pack = DatabaseManager.Instance.Store.currencyPackItems[coinPackIndex];
            // For a coin pack, the title is the number of coins, grouped like the price, so 10000
            // shows as "10,000".
            txtTitle.text = StringHelpers.MoneyFormat(pack.currencyCount);
            txtPrice.text = StringHelpers.MoneyFormat(pack.price);
        }
        else
        {
            DatabaseManager.PowerUp.Item item = UIPowerUpItem.GetItem(powerUpType);
            txtTitle.text = item.GetName;
            txtPrice.text = StringHelpers.MoneyFormat(item.GetPrice);
        }

        // Clearing the listeners first keeps repeated Init calls from binding BtnBuy more than
        // once.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(BtnBuy);
    }

    private void BtnBuy()
    {
        if (itemType == ItemType.CoinPack)
        {
            // Only the coin-pack path plays the click here, since the power-up path plays its own
            // buy or lock sound inside Buy.
            AudioManager.Instance.SFX.PlayClick();
            IAPManager.Instance.Purchase(DatabaseManager.Instance.Store.currencyPackItems[coinPackIndex].itemId);
        }
        else
        {
            UIPowerUpItem.Buy(powerUpType);
        }
    }
}
