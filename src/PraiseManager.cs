/*
 * Pops up a notice for each item whose star threshold was crossed since the last check. Start
 * caches the database's item profiles and records the current star count as the baseline.
 * CheckPraise runs a coroutine that walks hand guns, machine guns, characters, power-ups and perks
 * in that order. It shows one popup at a time and waits for PopUpController.show to clear before
 * moving on. After the walk it moves the baseline to the current score and clears InWork, so the
 * same unlock is not announced again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PraiseManager : MonoBehaviour
{
    public static PraiseManager Instance;
    /// <summary>
    /// True while the search coroutine runs; it is static so other code can test it without the
    /// instance.
    /// </summary>
    public static bool InWork = false;

    /// <summary>
    /// An item counts as newly unlocked when its threshold lies in (PreviusStars, NowStars]. With
    /// previous 8 and now 12, an item needing 10 pops up, while items needing 8 or 13 do not.
    /// </summary>
    public int PreviusStars;
    DatabaseManager databaseManager;
    DatabaseManager.GunClass handGun;
    DatabaseManager.GunClass MachineGun;
    DatabaseManager.CharactersClass characters;
    DatabaseManager.PowerUp PowerUp;
    DatabaseManager.Perk Perk;
    void Awake()
    {
        // Awake runs before any Start, so Instance is set before other objects look it up.
        Instance = this;
    }
    public void Start()
    {
        databaseManager = DatabaseManager.Instance;
        handGun = databaseManager.HandGunsProfile;
        MachineGun = databaseManager.MachinGunsProfile;
        characters = databaseManager.CharactersProfile;
        PowerUp = databaseManager.powerUp;
        Perk = databaseManager.perk;
        SetPreviusStars();
    }
    void Update()
    {
        
    }

    /// <summary>
    /// Read from the database on every access, so the comparisons see the live score.
    /// </summary>
    int NowStars
    {
        get{return databaseManager.CurrencyProfile.StarsScore;}
    }
    void SetPreviusStars()
    {
        PreviusStars = databaseManager.CurrencyProfile.StarsScore;
    }
    public void CheckPraise()
    {
        StartCoroutine(search());
    }
    IEnumerator search()
    {
        InWork = true;
        for (int x = 0; x < handGun.Items.Length; x++)
        {
            // Same window test as in every other loop: reached now but not at the last baseline.
            if (NowStars >= handGun.Items[x].unlockStars && PreviusStars < handGun.Items[x].unlockStars)
            {
                UIHelper.Instance.PopUpForUnlockedItem(UIHelper.Instance.titleHandGun.GetText(), handGun.Items[x].GetName,UIHelper.Instance.icons.GiftIcon, handGun.Items[x].UiIcon);
                // The coroutine pauses here until the player closes the popup, so notices never
                // stack.
                yield return new WaitWhile(()=>PopUpController.show);
            }
        }

        for (int x = 0; x < MachineGun.Items.Length; x++)
        {
            if (NowStars >= MachineGun.Items[x].unlockStars && PreviusStars < MachineGun.Items[x].unlockStars)
            {
                 UIHelper.Instance.PopUpForUnlockedItem(UIHelper.Instance.titleMachineGun.GetText(), MachineGun.Items[x].GetName, UIHelper.Instance.icons.GiftIcon, MachineGun.Items[x].UiIcon);
                yield return new WaitWhile(()=>PopUpController.show);
            }
        }
        for (int x = 0; x < characters.characterItems.Length; x++)
        {
            // Characters use the unlock stars and icon of their first type, so every character
            // needs at least one type.
            if (NowStars >= characters.characterItems[x].characterTypes[0].unlockStars && PreviusStars < characters.characterItems[x].characterTypes[0].unlockStars)
            {
                UIHelper.Instance.PopUpForUnlockedItem(UIHelper.Instance.titleCharacter.GetText(), characters.characterItems[x].GetName,UIHelper.Instance.icons.GiftIcon, characters.characterItems[x].characterTypes[0].icon);
                yield return new WaitWhile(()=>PopUpController.show);
            }
        }
        for (int x = 0; x < PowerUp.items.Length; x++)
        {
            // A power-up's threshold comes from GetNowNeededStar, which is called for both
            // comparisons.
            if (NowStars >= PowerUp.items[x].GetNowNeededStar() && PreviusStars < PowerUp.items[x].GetNowNeededStar())
            {
                UIHelper.Instance.PopUpForUnlockedItem(UIHelper.Instance.titlePowerup.GetText(), PowerUp.items[x].GetName,UIHelper.Instance.icons.GiftIcon, PowerUp.items[x].sprit);
                yield return new WaitWhile(()=>PopUpController.show);
            }
        }
        for (int x = 0; x < Perk.item.Length; x++)
        {

            if (NowStars >= Perk.item[x].UnlockStar && PreviusStars < Perk.item[x].UnlockStar)
            {
                UIHelper.Instance.PopUpForUnlockedItem(UIHelper.Instance.titlePerk.GetText(), Perk.item[x].GetName,UIHelper.Instance.icons.GiftIcon, Perk.item[x].sprite);
                yield return new WaitWhile(()=>PopUpController.show);
            }
        }
        // The baseline moves only after every popup has been shown. If the coroutine is stopped
        // early, the old baseline remains and InWork stays true.
        SetPreviusStars();
        InWork = false;
    }

}
