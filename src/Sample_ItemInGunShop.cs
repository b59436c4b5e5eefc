/*
 * One shop tile. Init fills its sprite, level text, price, click action and lock overlay, resets
 * its tint to idle, and plays either the select or the unselect animation. ReadyToBuy, Select and
 * UnSelect later switch the tint and animator state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Sample_ItemInGunShop : MonoBehaviour
{

    [SerializeField]
    private Image splashImg;
    [SerializeField]
    private Text lvlTxt;
    [SerializeField]
    private GameObject pricePanel;
    [SerializeField]
    private Text priceTxt;
    [SerializeField]
    private Button btn;
    [SerializeField]
    private Animator selectedAnimator;
    [SerializeField]
    private GameObject lockRoot;

    [SerializeField]
    private Color stateIdleColor = Color.yellow;
    [SerializeField]
    private Color stateBuyColor = Color.green;

    [SerializeField]
    private Image stateColor;

    const string HideBuy = "HideBuy";
    public void Init( Sprite splash, string lvl, bool bought, int price,UnityAction action,
        bool selected,bool _lock,Color? splashColor=null)
    {
        Color c;
        if (splashColor == null)
        {
            c = Color.white;
        }
        else
        {
            c = (Color)splashColor;
        }
        // A null colour becomes white, and alpha is forced to 1 either way.
        c.a = 1;

        splashImg.sprite = splash;
        splashImg.color = c;
        lvlTxt.text = lvl;
        // The price panel shows only for items not yet bought; Select hides it.
        pricePanel.SetActive(!bought);
        priceTxt.text = StringHelpers.MoneyFormat(price);
        // Pooled tiles are reused, so earlier click actions are removed before the new one is
        // added.
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(action);

        stateColor.color = stateIdleColor;

        if (selected)
        {
            Select();
        }
        else
        {
            UnSelect();
        }

        lockRoot.SetActive(_lock);
    }

    public void ReadyToBuy()
    {
        stateColor.color = stateBuyColor;
        selectedAnimator.Play("ShowBuy");
    }

    public void Select()
    {
        pricePanel.SetActive(false);
        selectedAnimator.Play("Show");
    }
    public void UnSelect()
    {
        // An unselected tile with a visible price panel plays the buy-hide animation; otherwise it
        // plays the plain hide.
        if (pricePanel.activeSelf)
        {
            selectedAnimator.Play(HideBuy);
        }
        else
        {
            selectedAnimator.Play("Hide");
        }
    }
}
