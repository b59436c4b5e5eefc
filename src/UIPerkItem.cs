/*
 * Perk card bound to one index into DatabaseManager.Instance.perk.item. Init stores the index,
 * fills the icon, name and power, and wires the button to Menu_Perk's selection for that index.
 * SetParametrs can be called again on its own to refresh the lock, price and frame colour after
 * the perk's state changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPerkItem : MonoBehaviour
{
    [SerializeField]
    private Button button;
    [SerializeField]
    private Image Frame;
    [SerializeField]
    private Image icon;
    [SerializeField]
    private Text txtName;
    [SerializeField]
    private Text txtPower;
    [SerializeField]
    private GameObject priceRoot;
    [SerializeField]
    private Text txtPrice;
    [SerializeField]
    private GameObject lockRoot;
    [SerializeField]
    private Text txtUnlockStar;

    private int index;

    public void Init(int Index)
    {
        index = Index;
        DatabaseManager.Perk.Item item = DatabaseManager.Instance.perk.item[index];
        icon.sprite = item.sprite;
        txtName.text = item.GetName;
        // A PowerX of 2, for example, shows "2X".
        txtPower.text = item.PowerX.ToString() + "X";

        // Clearing the listeners first keeps repeated Init calls from stacking select handlers.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => Menu_Perk.Instance.BtnSelectPerk(index));
        SetParametrs();
    }

    public void SetParametrs()
    {
        DatabaseManager.Perk.Item item = DatabaseManager.Instance.perk.item[index];
        // The lock shows only while the perk is locked and not yet bought, and the price hides
        // once it is bought.
        lockRoot.SetActive(item.Lock && !item.bought);
        txtUnlockStar.text = item.UnlockStar.ToString();
        priceRoot.SetActive(!item.bought);
        txtPrice.text = StringHelpers.MoneyFormat(item.GetPrice);
        // Frame colours come from Menu_Perk, so Menu_Perk.Instance must exist before this runs.
        Frame.color = item.ActiveThis ? Menu_Perk.Instance.ActiveColor : Menu_Perk.Instance.DeactiveColor;
    }
}
