/*
 * Main-menu panel that fills its mission, endless, zombie and shop titles from UIHelper's text
 * entries once at Start, and reports a "Main" page-opening event to analytics on every Show. Awake
 * publishes the static instance, and Hide adds nothing to the base hide.
 */
using UnityEngine;
using UnityEngine.UI;

public class Menu_Main : MonoBehaviourUI
{
    public static Menu_Main m_instance;

    [Separator("Texts Language")]
    [SerializeField] Text titleMission;
    [SerializeField] Text titleEndless;
    [SerializeField] Text titleZombie;
    [SerializeField] Text titleShop;

    public static Menu_Main Instance
    {
        get
        {
            return m_instance;
        }
    }

    private void Awake()
    {
        m_instance = this;
    }

    void Start()
    {
        UIHelper.Instance.titleGamemodeMission.SetText(titleMission, false);
        UIHelper.Instance.titleGamemodeEndless.SetText(titleEndless, false);
        UIHelper.Instance.titleGamemodeZombie.SetText(titleZombie, false);
        UIHelper.Instance.titleShop.SetText(titleShop, false);
    }

    public override void Show()
    {
        base.Show();
        AnalyticsManager.Instance.EventOpeningPage("Main");
    }

    public override void Hide()
    {
        base.Hide();
    }
}
