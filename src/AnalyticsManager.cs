/*
 * Reports game events to the GameAnalytics SDK: coin gains and spending go out as resource events
 * in the "Coin" currency, page, shop, purchase and power-up actions as design events with
 * colon-joined ids, mission failures as progression events, and player level and A/B test type as
 * custom dimensions. Awake publishes the component in the static Instance field, through which
 * IAPManager and Menu_GunShop call it. Start sends the profile's played days and played time once
 * and reads DatabaseManager.Instance, so that must exist by then. OnApplicationQuit saves played
 * time, and MainScene's quit command calls it by reflection.
 */
using GameAnalyticsSDK;
using UnityEngine;

public class AnalyticsManager : MonoBehaviour
{
    public static AnalyticsManager Instance;

    /// <summary>
    /// Members are sent by name through ToString, so renaming one changes the item type reported
    /// for every later event.
    /// </summary>
    public enum ResourceItems
    {
        Mission,
        Character,
        Gun,
        Perk,
        PowerUp,
        Profile,
        Store
    }

    /// <summary>
    /// Also sent by name, as the item id of resource events. IAPManager passes CoinPack, and
    /// Menu_GunShop passes Gun and GunUpgrade.
    /// </summary>
    public enum ResourceID
    {
        Mission_1, Mission_2, Mission_3, Mission_4, Mission_5, Mission_6, Mission_7, Mission_8, Mission_9, Mission_10,
        Mission_11, Mission_12, Mission_13, Mission_14, Mission_15, Mission_16, Mission_17, Mission_18, Mission_19, Mission_20,
        Character_1, Character_2, Character_3, Character_4, Character_5, Character_6, Character_7, Character_8, Character_9, Character_10,
        Gun, GunUpgrade,
        Vest1, Vest2, Vest3, Magazine, ZoomScope1, ZoomScope2, ZoomScope3,
        Grenade, HealthKit, Artillary,
        Social,
        CoinPack,
        test
    }

    public enum Fail
    {
        Death
    }

    /// <summary>
    /// Both resource methods report under this one currency name, so sources and sinks share a
    /// balance in the reports.
    /// </summary>
    private const string Currency = "Coin";

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        DatabaseManager databaseManager = DatabaseManager.Instance;
        GameAnalytics.NewDesignEvent("Profile:PlayedDays", databaseManager.Profile.GetPlayedDays);
        GameAnalytics.NewDesignEvent("Profile:PlayedTime", databaseManager.Profile.GetOverallPlayedTime);
        GameAnalytics.SetCustomDimension02(databaseManager.abtesting.GetABtestingType());
    }

    void OnApplicationQuit()
    {
        DatabaseManager.Instance.Profile.SavePlayedTime();
    }

    #region Resource

    public void ResourceCoinSource(int value, ResourceItems itemType, ResourceID itemId)
    {
        // The Source flow type marks coins gained, and Sink in ResourceCoinSink marks coins spent.
        // The value is passed on as given.
        GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, Currency, value, itemType.ToString(), itemId.ToString());
    }

    public void ResourceCoinSink(int value, ResourceItems itemType, ResourceID itemId)
    {
        GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, Currency, value, itemType.ToString(), itemId.ToString());
    }

    #endregion

    #region Design

    public void EventOpeningPage(string page)
    {
        GameAnalytics.NewDesignEvent("OpenPage:" + page);
    }

    public void EventOpenShopReason(string reason)
    {
        GameAnalytics.NewDesignEvent("Shop:OpenReason:" + reason);
    }

    public void EventOpenShopSpendTime(float seconds)
    {
        GameAnalytics.NewDesignEvent("Shop:SpendTime", seconds);
    }

    public void EventBuyingGun(string name)
    {
        GameAnalytics.NewDesignEvent("Buy:Gun:" + name);
    }

    public void EventBuyingCharacter(string name)
    {
        GameAnalytics.NewDesignEvent("Buy:Character:" + name);
    }

    public void EventPerkBuy(DatabaseManager.Perk.TypePerk type)
    {
        // The enum is joined by its member name, so the event id is "Buy:Perk:" followed by that
        // name.
        GameAnalytics.NewDesignEvent("Buy:Perk:" + type);
    }

    public void EventPowerupBuy(DatabaseManager.PowerUp.typePowerUp type, int count)
    {
        // The count is the event's value, so buying three of one power-up sends a single event
        // with 3, not three events.
        GameAnalytics.NewDesignEvent("Buy:PowerUp:" + type, count);
    }

    public void EventPowerupUse(DatabaseManager.PowerUp.typePowerUp type)
    {
        GameAnalytics.NewDesignEvent("Use:PowerUp:" + type);
    }

    #endregion

    public void EventMissionFailType(Fail fail)
    {
        // Each failure reports under the fixed progression "Mission", with the Fail member's name
        // as the second level.
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Fail, "Mission", fail.ToString());
    }

    public void NewDimension01()
    {
        // The dimension is the text "Level_" plus the current XP level, so level 4 gives
        // "Level_4".
        GameAnalytics.SetCustomDimension01("Level_" + DatabaseManager.Instance.CurrencyProfile.CurrentXPLevel());
    }
}
