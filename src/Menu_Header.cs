/*
 * Header bar showing the player's coins, star score, XP level with its progress slider, and user
 * name, all read from DatabaseManager.Instance. Awake publishes the component through the static
 * instance. Show refreshes every field after the base show, and other code can call Refresh, or
 * either half of it, whenever currency or profile data changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class Menu_Header : MonoBehaviourUI
{
    public static Menu_Header m_instance;

    [SerializeField] Text TxtCoin;
    [SerializeField] Text TxtStar;
    [SerializeField] Text TxtLevel;
    [SerializeField] Slider sliderLevel;
    [SerializeField] Text TxtUserName;

    public static Menu_Header Instance
    {
        get
        {
            return m_instance;
        }
    }

    private void Awake()
    {
        // The last header to run Awake wins, and Instance stays null until one has run.
        m_instance = this;
    }

    public override void Show()
    {
        base.Show();
        Refresh();
    }

    public void Refresh()
    {
        ShowUserCoin();
        ShowUserInfo();
    }

    public void ShowUserCoin()
    {
        TxtCoin.text = StringHelpers.MoneyFormat(DatabaseManager.Instance.CurrencyProfile.Coin.Value);
    }

    public void ShowUserInfo()
    {
        DatabaseManager databaseManager = DatabaseManager.Instance;
        TxtStar.text = databaseManager.CurrencyProfile.StarsScore.ToString();
        TxtLevel.text = databaseManager.CurrencyProfile.CurrentXPLevel().ToString();
        sliderLevel.value = databaseManager.CurrencyProfile.CurrentXPPercent();
        TxtUserName.text = databaseManager.Profile.userName;
    }
}
