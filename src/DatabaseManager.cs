/*
 * Keeps the player's persistent game data in PlayerPrefs through one MonoBehaviour singleton whose
 * nested sections each follow the shared Init/Save/Load contract. The first read of Instance
 * instantiates the prefab from Resources and decides whether this is a new install. It then
 * registers every section in a list, runs each section's Init and then each section's Load, so
 * every Init finishes before any Load starts. Later Save and Load calls visit that list in the
 * same order. Sections reach one another and the singleton's flags through the static instance
 * field, covering currency, profile, power-ups, perks, guns, characters, store purchases,
 * settings, version thresholds, chapters, statistics and A/B grouping. Prices and rewards are
 * scaled by A/B factor fields held here and in the chapter and gun sections.
 */
using GameAnalyticsSDK;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DatabaseManager : MonoBehaviour
{
    /// <summary>
    /// Contract for each persisted section: Init runs once when the singleton is built, Load reads
    /// PlayerPrefs into fields, and Save writes them back. Several sections also persist from their
    /// own setters, so an empty Save does not mean the section stores nothing.
    /// </summary>
    public interface IDBItem
    {
        void Init();
        void Save();
        void Load();
    }

    /// <summary>
    /// Filled in Init; Save and Load visit sections in this order, so a section's Load can rely
    /// only on sections added before it having loaded.
    /// </summary>
    private List<IDBItem> Items = new List<IDBItem>();

    /// <summary>
    /// AB testing factors
    /// </summary>
    [HideInInspector] public float ABtestFactorPrice = 1f;
    /// <summary>
    /// Resources path of the prefab that carries the inspector-configured data; both accessors load
    /// it.
    /// </summary>
    private const string PrefabAddress = "Managers/DatabaseManager";
    /// <summary>
    /// Backing field for the runtime singleton. Nested classes read it directly, which skips the
    /// lazy creation in Instance, so Instance must have been read once before their members that
    /// touch it are used.
    /// </summary>
    private static DatabaseManager instance;
    /// <summary>
    /// Holds the prefab asset itself, not an instantiated copy; it never gets Init or Load, so its
    /// values are the serialized inspector state.
    /// </summary>
    private static DatabaseManager m_instanceEditor;
    /// <summary>
    /// Set in Init only when the install-day key is absent; Settings.Load and ABtesting.Init branch
    /// on it during the same session.
    /// </summary>
    [HideInInspector] public bool newUser;
    /// <summary>
    /// Written as a side effect of every read of ProfileClass.GetPlayedDays.
    /// </summary>
    [HideInInspector] public bool playedTodayAgain;
    [HideInInspector] public bool AddFree;
    /// <summary>
    /// While this is false for a new user, Chapter.CurrentLevel serves the tutorial level instead
    /// of a chapter level.
    /// </summary>
    [HideInInspector] public bool tutorialDone;

    public static DatabaseManager Instance
    {
        get
        {
            // Unity's overloaded bool test also treats a destroyed object as missing, so a
            // destroyed singleton is rebuilt from the prefab with a fresh Init and Load.
            if (!instance)
            {
                // The field is assigned before Init runs, so sections that read Instance during
                // Init (ABtesting.Init does) get this object instead of triggering a second
                // instantiation.
                instance = Instantiate(Resources.Load<GameObject>(PrefabAddress)).GetComponent<DatabaseManager>();
                instance.Init();
            }

            return instance;
        }
    }

    public static DatabaseManager InstanceEditor
    {
        get
        {
            if (m_instanceEditor == null)
            {
                m_instanceEditor = Resources.Load<GameObject>(PrefabAddress).GetComponent<DatabaseManager>();
            }

            return m_instanceEditor;
        }
    }

    /// <summary>
    /// Section objects are deserialized from the prefab; their inspector values are the starting
    /// state that each Load overlays with stored values.
    /// </summary>
    public CurrencyClass CurrencyProfile;
    public ProfileClass Profile;
    public PowerUp powerUp;
    public Perk perk;
    public GunClass HandGunsProfile;
    public GunClass MachinGunsProfile;
    public CharactersClass CharactersProfile;
    public StoreClass Store;
    public Settings settings;
    [HideInInspector] public Version version;
    public Chapter Chapters;
    public Statistics statistics;
    [HideInInspector] public ABtesting abtesting;

    /// <summary>
    /// Builds the section list and loads everything; called once from Instance. New-user detection
    /// has to come first: SaveInstalledDayTime writes the install-day key, so the next launch is no
    /// longer new, while this session keeps newUser true for Settings and ABtesting.
    /// </summary>
    private void Init()
    {
        if (!PlayerPrefs.HasKey(Profile.dayOfInstallKey))
        {
            newUser = true;
            Profile.SaveInstalledDayTime();
        }

        Items.Add(CurrencyProfile);
        Items.Add(Profile);
        Items.Add(HandGunsProfile);
        Items.Add(MachinGunsProfile);
        Items.Add(CharactersProfile);
        Items.Add(Store);
        Items.Add(version);
        Items.Add(settings);
        Items.Add(Chapters);
        Items.Add(statistics);
        Items.Add(perk);
        Items.Add(powerUp);
        Items.Add(abtesting);

        // All Init calls finish before any Load. Chapter.Init allocates the record arrays its Load
        // fills, and the gun and character sections sort their arrays so stored selection indices
        // refer to sorted positions.
        foreach (var item in Items)
        {
            item.Init();
        }

        Load();
    }

    /// <summary>
    /// Persists every registered section. Chapter.Save writes only the level at its current chapter
    /// and level indices, not every level.
    /// </summary>
    public void Save()
    {
        foreach (var item in Items)
        {
            item.Save();
        }
    }

    /// <summary>
    /// Re-reads every section from PlayerPrefs, overwriting in-memory values, so unsaved changes
    /// are lost.
    /// </summary>
    public void Load()
    {
        foreach (var item in Items)
        {
            item.Load();
        }
    }

    /// <summary>
    /// Editor context-menu shortcut; it goes through the plain AddValue, so no analytics event or
    /// header refresh happens.
    /// </summary>
    [ContextMenu("Add Coin 1000")]
    public void AddCoin()
    {
        CurrencyProfile.Coin.AddValue(1000);
    }

    /// <summary>
    /// Holds coin, gem and score balances plus star-based XP helpers; each balance writes itself to
    /// PlayerPrefs on every change.
    /// </summary>
    [Serializable]
    public class CurrencyClass : IDBItem
    {
        [Serializable]
        public class CurrencyItemClass : IDBItem
        {
            private const string KEYBase = "Currency_";

            /// <summary>
            /// Subclasses append their own suffix, giving keys such as Currency_Coin_; the bare
            /// base key is used only by a plain CurrencyItemClass.
            /// </summary>
            public virtual string KEY
            {
                get { return KEYBase; }
            }

            /// <summary>
            /// Settable only through AddValue, SetValue and Load; it is 0 until Load runs.
            /// </summary>
            public int Value { get; private set; }

            /// <summary>
            /// Balance returned by Load when the key has never been stored.
            /// </summary>
            public int initValue;

            /// <summary>
            /// Adds a signed delta, floors the result at 0 and writes it immediately. Example:
            /// Value 5 with value -8 gives -3, stored as 0.
            /// </summary>
            public virtual void AddValue(int value)
            {
                Value += value;
                if (Value < 0)
                {
                    Value = 0;
                }

                Save();
            }

            /// <summary>
            /// Stores the value as given, with no floor at 0 unlike AddValue; the next Load clamps
            /// a negative stored value back to 0.
            /// </summary>
            public virtual void SetValue(int value)
            {
                Value = value;
                Save();
            }

            public virtual void Init()
            {
            }


            public virtual void Save()
            {
                PlayerPrefs.SetInt(KEY, Value);
            }

            public virtual void Load()
            {
                // The lower bound keeps a negative stored value from loading; the upper bound is
                // int max, so positive values pass unchanged.
                Value = Mathf.Clamp(PlayerPrefs.GetInt(KEY, initValue), 0, Int32.MaxValue);
            }
        }

        [Serializable]
        public class CoinCurrency : CurrencyItemClass
        {
            public override string KEY
            {
                get { return base.KEY + "Coin_"; }
            }

            /// <summary>
            /// Applies the delta, then reports a positive amount as a coin source and a negative
            /// one as a sink with its sign flipped, so -250 is sent as a 250 sink. Zero still saves
            /// but sends no event. The header refresh runs only when a header instance exists.
            /// </summary>
            public void AddValue(int value, AnalyticsManager.ResourceItems ResourceItems,
                AnalyticsManager.ResourceID ResourceID)
            {
                AddValue(value);
                if (value > 0)
                {
                    AnalyticsManager.Instance.ResourceCoinSource(value, ResourceItems, ResourceID);
                }
                else if (value < 0)
                {
                    AnalyticsManager.Instance.ResourceCoinSink(-value, ResourceItems, ResourceID);
                }

                Menu_Header.Instance?.Refresh();
            }
        }

        [Serializable]
        public class GemCurrency : CurrencyItemClass
        {
            public override string KEY
            {
                get { return base.KEY + "Gem_"; }
            }

            public void AddValue(int value, AnalyticsManager.ResourceItems ResourceItems,
                AnalyticsManager.ResourceID ResourceID)
            {
                AddValue(value);
                if (value > 0)
                {
                    AnalyticsManager.Instance.ResourceCoinSource(value, ResourceItems, ResourceID);
                }
                else if (value < 0)
                {
                    AnalyticsManager.Instance.ResourceCoinSink(-value, ResourceItems, ResourceID);
                }

                Menu_Header.Instance?.Refresh();
            }
        }

        [Serializable]
        public class ScoreCrrency : CurrencyItemClass
        {
            public override string KEY
            {
                get { return base.KEY + "Score_"; }
            }
        }

        public CoinCurrency Coin;
        public GemCurrency Gem;
        public ScoreCrrency Score;

        /// <summary>
        /// Cached XP level; set by Load and raised by Star.SetTargetDone when CurrentXPLevel grows,
        /// which is what makes the level-up analytics event fire once per level.
        /// </summary>
        [HideInInspector] public int currentLevel = 1;

        public int[] levelsStep;

        /// <summary>
        /// Total done star targets over all chapters, recomputed on each read by walking every
        /// level; the XP methods below read it on every loop pass.
        /// </summary>
        public int StarsScore
        {
            get
            {
                int output = 0;
                for (int i = 0; i < instance.Chapters.Items.Length; i++)
                {
                    output += instance.Chapters.Items[i].StarsScore;
                }

                return output;
            }
        }

        /// <summary>
        /// Returns the 1-based index of the last chapter whose neededStars the star total reaches,
        /// or 1 if none. Example: thresholds 0, 10, 25 with 12 stars pass the first two, giving 2.
        /// The loop never stops early, so with unordered thresholds the last passing chapter wins.
        /// </summary>
        public int CurrentXPLevel()
        {
            int output = 1;

            for (int i = 0; i < instance.Chapters.Items.Length; i++)
            {
                if (StarsScore >= instance.Chapters.Items[i].neededStars)
                {
                    output = i + 1;
                }
            }

            return output;
        }

        /// <summary>
        /// Fraction of progress through the star band that contains the total. Example: thresholds
        /// 0, 10, 25 with 12 stars match the band from 10 to 25, giving 1 - (25 - 12) / (25 - 10) =
        /// 0.133.
        /// </summary>
        public float CurrentXPPercent()
        {
            int currentEnd = 0;
            int currentStart = instance.Chapters.Items[0].neededStars;
            for (int i = 0; i < instance.Chapters.Items.Length; i++)
            {
                if (StarsScore >= instance.Chapters.Items[i].neededStars &&
                    StarsScore < instance.Chapters.Items[Mathf.Clamp(i + 1, 0, instance.Chapters.Items.Length - 1)]
                        .neededStars)
                {
                    currentEnd = instance.Chapters.Items[(i + 1)].neededStars;
                    currentStart = instance.Chapters.Items[(i)].neededStars;
                    break;
                }
            }

            return 1 - (float)(currentEnd - StarsScore) / (currentEnd - currentStart);
        }

        public void Init()
        {
        }


        /// <summary>
        /// Reloads each balance, then recomputes currentLevel from the chapter stars as they stand
        /// at that moment.
        /// </summary>
        public void Load()
        {
            Coin.Load();
            Gem.Load();
            Score.Load();
            currentLevel = CurrentXPLevel();
        }

        public void Save()
        {
            Coin.Save();
            Gem.Save();
            Score.Save();
        }
    }

    public int GetAllLevel()
    {
        int output = 0;

        return output;
    }

    public int GetAllUnlimited()
    {
        int output = 0;

        return output;
    }

    /// <summary>
    /// Sums currency granted by recorded store purchases: each entry of the colon-separated
    /// purchase log adds the currencyCount of every pack whose itemId matches it. Example: log
    /// p1:p1:p2 with p1 worth 100 and p2 worth 500 gives 700. Entries with no matching pack add
    /// nothing.
    /// </summary>
    public int GetAllStoreCoins()
    {
        int output = 0;
        // StoreIAPArray splits the string again on every access, so the log is re-split on each
        // pass of both loops.
        for (int i = 0; i < Store.StoreIAPcounter; i++)
        {
            foreach (var item in Store.currencyPackItems)
            {
                if (string.Equals(Store.StoreIAPArray[i], item.itemId))
                {
                    output += item.currencyCount;
                }
            }
        }

        return output;
    }

    public bool safe()
    {
        return true;
    }

    /// <summary>
    /// Account details, IAP count, no-ads flag, play time and install-day tracking. Day values use
    /// the code Year * 365 + DayOfYear, so subtracting two codes gives days, e.g. day 40 minus day
    /// 33 of the same year is 7.
    /// </summary>
    [Serializable]
    public class ProfileClass : IDBItem
    {
        private const string ProfileKEY = "Profile_";
        private const string IAPCountKey = "IAPCountKey";
        private const string DayOfInstallKey = "DayOfInstallKey";
        /// <summary>
        /// Exposed so DatabaseManager.Init can test for the install-day key without access to the
        /// private constant.
        /// </summary>
        [HideInInspector] public string dayOfInstallKey => DayOfInstallKey;
        private const string LastPLayedDateTime = "LastPLayedDateTime";
        private const string PlayedDays = "PlayedDays";
        private const string PlayedTime = "PlayedTime";
        public string userName;
        public string Password;
        public string name;
        public string phoneNumber;
        [HideInInspector] public int daysInstalled;
        [HideInInspector] public int iapCount;

        /// <summary>
        /// Both flags come from fields: a non-empty userName counts as registered, a non-empty name
        /// as a completed profile.
        /// </summary>
        public bool registered => !String.IsNullOrEmpty(userName);

        public bool completedProfile => !String.IsNullOrEmpty(name);


        /// <summary>
        /// Days since install, clamped to 0..365. With no stored install day the default 0 makes
        /// the difference huge, so the result is 365.
        /// </summary>
        public int GetInstalledDayTime => Mathf.Clamp(DateTime.Now.Year * 365 + DateTime.Now.DayOfYear -
                                                      PlayerPrefs.GetInt(DayOfInstallKey, 0), 0, 365);

        /// <summary>
        /// Seconds played in earlier sessions, read once by Load; the current session's
        /// Time.unscaledTime is added on top.
        /// </summary>
        private float UserPreviousPlayedTime;

        /// <summary>
        /// Whole minutes over all sessions; unscaled time keeps counting while timeScale is 0.
        /// Example: 90 stored seconds plus 150 this session give 240 / 60 = 4.
        /// </summary>
        public int GetOverallPlayedTime =>
            (int)((UserPreviousPlayedTime + Time.unscaledTime) / 60);

        /// <summary>
        /// Getter with side effects: the first read on a new day increments and stores the
        /// played-day count and stamps today's code, and every read sets playedTodayAgain on the
        /// singleton. A second read the same day returns the same count without incrementing.
        /// </summary>
        public int GetPlayedDays
        {
            get
            {
                int playedDays = PlayerPrefs.GetInt(PlayedDays, 0);
                DatabaseManager.Instance.playedTodayAgain = DateTime.Now.Year * 365 + DateTime.Now.DayOfYear ==
                                                            PlayerPrefs.GetInt(LastPLayedDateTime, 0);
                if (!DatabaseManager.Instance.playedTodayAgain)
                {
                    playedDays++;
                    PlayerPrefs.SetInt(PlayedDays, playedDays);
                    PlayerPrefs.SetInt(LastPLayedDateTime, DateTime.Now.Year * 365 + DateTime.Now.DayOfYear);
                }

                return playedDays;
            }
        }

        /// <summary>
        /// Keeps the username in PlayerPrefs; the password stays only in this field and its stored
        /// key is deleted.
        /// </summary>
        public void SaveProfile(string user, string pass)
        {
            userName = user;
            Password = pass;
            PlayerPrefs.SetString(ProfileKEY + "userName", userName);
            PlayerPrefs.DeleteKey(ProfileKEY + "Password");
        }

        /// <summary>
        /// Writes both values immediately; Load restores each only if its key exists.
        /// </summary>
        public void UpdateProfile(string nickName, string phone)
        {
            name = nickName;
            phoneNumber = phone;
            PlayerPrefs.SetString(ProfileKEY + "name", name);
            PlayerPrefs.SetString(ProfileKEY + "phoneNumber", phoneNumber);
        }

        /// <summary>
        /// Increments and persists at once, so the profile's empty Save is not needed for it.
        /// </summary>
        public void SetIAPCounter()
        {
            iapCount++;
            PlayerPrefs.SetInt(IAPCountKey, iapCount);
        }

        /// <summary>
        /// Writes previous plus current-session seconds without updating UserPreviousPlayedTime, so
        /// repeated calls in one session overwrite rather than accumulate. Example: 100 stored and
        /// 30 unscaled seconds write 130; a later call at 45 writes 145, not 175.
        /// </summary>
        public void SavePlayedTime()
        {
            PlayerPrefs.SetFloat(PlayedTime, UserPreviousPlayedTime + Time.unscaledTime);
        }

        /// <summary>
        /// Stamps today as both install day and last played day, so GetPlayedDays does not count
        /// the install day as a new played day.
        /// </summary>
        public void SaveInstalledDayTime()
        {
            int tempNow = DateTime.Now.Year * 365 + DateTime.Now.DayOfYear;
            PlayerPrefs.SetInt(DayOfInstallKey, tempNow);
            PlayerPrefs.SetInt(LastPLayedDateTime, tempNow);
        }


        public void Init()
        {
        }


        /// <summary>
        /// Nothing to write here: every profile setter already stores its own key.
        /// </summary>
        public void Save()
        {
        }

        /// <summary>
        /// Each field is overwritten only when its key exists, so inspector defaults survive for
        /// values never stored.
        /// </summary>
        public void Load()
        {
            if (PlayerPrefs.HasKey(ProfileKEY + "userName"))
            {
                userName = PlayerPrefs.GetString(ProfileKEY + "userName");
            }

            if (PlayerPrefs.HasKey(ProfileKEY + "name"))
            {
                name = PlayerPrefs.GetString(ProfileKEY + "name");
            }

            if (PlayerPrefs.HasKey(ProfileKEY + "phoneNumber"))
            {
                phoneNumber = PlayerPrefs.GetString(ProfileKEY + "phoneNumber");
            }

            if (PlayerPrefs.HasKey(IAPCountKey))
            {
                iapCount = PlayerPrefs.GetInt(IAPCountKey, 0);
            }

            if (PlayerPrefs.HasKey(noForceAdsKEY))
            {
                noForceAds = PlayerPrefsHelper.GetBool(noForceAdsKEY, false);
            }

            // Defaulting the install day to today makes daysInstalled 0 when the key is missing,
            // whereas GetInstalledDayTime yields 365 in that case.
            int tempNowTime = DateTime.Now.Year * 365 + DateTime.Now.DayOfYear;
            int tempDayofInstall = PlayerPrefs.GetInt(DayOfInstallKey, tempNowTime);
            daysInstalled = DateTime.Now.Year * 365 + DateTime.Now.DayOfYear - tempDayofInstall;

            UserPreviousPlayedTime = PlayerPrefs.GetFloat(PlayedTime, 0);
        }

        public bool noForceAds;
        private const string noForceAdsKEY = "noForceAds";

        public void BuyNoForceAds()
        {
            // The assignment inside the call sets the field and passes true to the store in one
            // step.
            PlayerPrefsHelper.SetBool(noForceAdsKEY, noForceAds = true);
        }
    }

    #region PowerUp

    /// <summary>
    /// Consumable power-ups kept as a per-item stock. Lookups by type act on the first item of that
    /// type, except SetRepasitory, which updates every match.
    /// </summary>
    [Serializable]
    public class PowerUp : IDBItem
    {
        public int grenadePower = 500;
        public int grenadeRadius = 5;
        public int healthKitPower = 50;
        public int artillaryPower = 50;
        public Item[] items;

        /// <summary>
        /// Stock lives in Repository; Capacitylevel holds star thresholds that decide how many of
        /// the stock can be active.
        /// </summary>
        [Serializable]
        public class Item
        {
            public string name;
            public string persianName;
            public typePowerUp type;
            public int[] Capacitylevel;
            public int Repository;
            [SerializeField] private int Price;
            public Sprite sprit;

            public string GetName
            {
                get { return DatabaseManager.instance.settings.language == Settings.Language.English ? name : persianName; }
            }

            /// <summary>
            /// Price scaled by the A/B factor and truncated toward zero, e.g. 150 * 0.9 gives 135.
            /// </summary>
            public int GetPrice => (int)(Price * DatabaseManager.Instance.ABtestFactorPrice);
            public string KeyLevel => "PowerUp_Level_" + name;
            public string KeyRepository => "Repasitory_" + name;

            /// <summary>
            /// The delta may be negative and is not floored here; Use checks the stock before
            /// spending.
            /// </summary>
            public void AddRepasitory(int Value)
            {
                Repository += Value;
                Save();
            }

            public bool Available => Repository > 0;
            /// <summary>
            /// Unlocked once the star total reaches the first threshold.
            /// </summary>
            public bool Unlocked => DatabaseManager.instance.CurrencyProfile.StarsScore >= Capacitylevel[0];
            /// <summary>
            /// Index of the first threshold above the star total, which equals the number of
            /// thresholds reached when they ascend. Example: thresholds 5, 20, 40 with 25 stars
            /// stop at index 2; 40 or more stars return the full length 3.
            /// </summary>
            public int GetCurrentLevelcapacity
            {
                get
                {
                    for (int i = 0; i < Capacitylevel.Length; i++)
                    {
                        if (Capacitylevel[i] > DatabaseManager.instance.CurrencyProfile.StarsScore)
                        {
                            return i;
                        }
                    }

                    return Capacitylevel.Length;
                }
            }

            public int GetNowNeededStar()
            {
                for (int i = 0; i < Capacitylevel.Length; i++)
                {
                    return Capacitylevel[i];
                }

                return Capacitylevel[0];
            }
           

            /// <summary>
            /// Active count is the lower of capacity and stock: capacity 2 with 1 in stock gives 1.
            /// </summary>
            public int GetActiveValue => Mathf.Min(GetCurrentLevelcapacity, Repository);

            public int GetNextCurrentCapacityLevelStar =>
                Capacitylevel[Mathf.Clamp(GetCurrentLevelcapacity + 1, 0, Capacitylevel.Length - 1)];

            public void Save()
            {
                PlayerPrefs.SetInt(KeyRepository, Repository);
            }

            public void Load()
            {
                // Defaults to 3 when nothing is stored, so a new player starts with three of each
                // power-up.
                Repository = PlayerPrefs.GetInt(KeyRepository, 3);
            }
        }

        [Serializable]
        public class ItemPack
        {
            public Item itemA;
            public Item itemB;
            public Item itemC;
        }

        [SerializeField] private ItemPack[] itemPacks;

        /// <summary>
        /// Stock of the first item with this type, or 0 if there is none.
        /// </summary>
        public int GetRepasitory(typePowerUp type)
        {
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i].type == type)
                {
                    return items[i].Repository;
                }
            }

            return 0;
        }

        /// <summary>
        /// Sets every matching item's stock, then saves all items.
        /// </summary>
        public void SetRepasitory(typePowerUp type, int value)
        {
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i].type == type)
                {
                    items[i].Repository = value;
                }
            }

            Save();
        }

        public int GetPrice(int Index)
        {
            return items[Index].GetPrice;
        }

        public enum typePowerUp
        {
            Health,
            Grenade,
            Artillary
        }


        public int GetActiveCount(typePowerUp type)
        {
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i].type == type)
                    return items[i].GetActiveValue;
            }

            return 0;
        }

        /// <summary>
        /// Adds to the first matching item only, which saves itself; an unknown type is ignored.
        /// </summary>
        public void Add(typePowerUp type, int AddValue)
        {
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i].type == type)
                {
                    items[i].AddRepasitory(AddValue);
                    return;
                }
            }
        }

        public void AddReward(typePowerUp type, int Value = 1)
        {
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i].type == type)
                {
                    items[i].AddRepasitory(Value);
                    return;
                }
            }
        }

        /// <summary>
        /// Spends one from the first matching item; an empty stock stays at 0 and the call still
        /// returns quietly.
        /// </summary>
        public void Use(typePowerUp type)
        {
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i].type == type)
                {
                    if (items[i].Repository > 0)
                    {
                        items[i].AddRepasitory(-1);
                    }

                    return;
                }
            }
        }

        /// <summary>
        /// Returns true for a type with no item, whereas Unlocked returns false for it.
        /// </summary>
        public bool CheckAvailable(typePowerUp type)
        {
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i].type == type)
                {
                    return items[i].Available;
                }
            }

            return true;
        }

        public bool Unlocked(typePowerUp type)
        {
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i].type == type)
                {
                    return items[i].Unlocked;
                }
            }

            return false;
        }
        public void Init()
        {
        }


        public void Save()
        {
            for (int i = 0; i < items.Length; i++)
            {
                items[i].Save();
            }
        }

        /// <summary>
        /// Loads each item's stock; tuning fields such as grenadePower are never stored and come
        /// only from the inspector.
        /// </summary>
        public void Load()
        {
            for (int i = 0; i < items.Length; i++)
            {
                items[i].Load();
            }
        }
    }

    #endregion

    #region Perk

    /// <summary>
    /// Perks are bought once and placed into a fixed set of active slots, at most one per perk
    /// type. Bought and active flags persist per perk, and Load rebuilds the slots from the active
    /// flags.
    /// </summary>
    [Serializable]
    public class Perk : IDBItem
    {
        public enum TypePerk
        {
            Null = 0,
            Cover,
            Magzine,
            Scope
        }

        [Serializable]
        public class Item
        {
            public string Name;
            public string englishName;
            public string persianName;
            public TypePerk typePerk;
            public int Power;
            public int PowerX;
            public Sprite sprite;
            [SerializeField] private int price;
            public int UnlockStar;
            public bool bought;
            public bool ActiveThis;

            /// <summary>
            /// Same A/B-scaled, truncated price rule as power-ups.
            /// </summary>
            public int GetPrice => (int)(price * DatabaseManager.Instance.ABtestFactorPrice);

            public string GetName
            {
                get { return DatabaseManager.instance.settings.language == Settings.Language.English ? englishName : persianName; }
            }

            /// <summary>
            /// Locked while the star total is below UnlockStar.
            /// </summary>
            public bool Lock => UnlockStar > DatabaseManager.instance.CurrencyProfile.StarsScore;

            /// <summary>
            /// Flags are stored under Perk_ plus Name plus _bought or _Active, so two perks with
            /// the same Name share flags.
            /// </summary>
            private string Key => "Perk_" + Name;

            private string Keybought = "_bought";
            private string KeyActive = "_Active";

            public void ItemPurchase()
            {
                bought = true;
                Save();
            }

            public void Save()
            {
                PlayerPrefsHelper.SetBool(Key + Keybought, bought);
                PlayerPrefsHelper.SetBool(Key + KeyActive, ActiveThis);
            }

            public void Load()
            {
                bought = PlayerPrefsHelper.GetBool(Key + Keybought, false);
                ActiveThis = PlayerPrefsHelper.GetBool(Key + KeyActive, false);
            }
        }

        public Item[] item;
        public Sprite NonePerkSprite;

        /// <summary>
        /// True when any slot already holds a perk of the same type as item[value], whichever perk
        /// of that type it is.
        /// </summary>
        public bool UsedSpecialPerk(int value)
        {
            for (int i = 0; i < perkActives.Length; i++)
            {
                if (perkActives[i] != null && perkActives[i].typePerk == item[value].typePerk)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Three slots; an emptied slot holds either null or a placeholder Item with no Name, and
        /// both count as empty.
        /// </summary>
        public Item[] perkActives = new Item[3];

        public void Init()
        {
        }


        public void Save()
        {
            foreach (var perkItem in item)
            {
                perkItem.Save();
            }
        }


        /// <summary>
        /// Walks perks in array order and puts each active one into the next slot; slots past the
        /// active count keep whatever they held.
        /// </summary>
        public void Load()
        {
            int activeCount = 0;
            for (int i = 0; i < this.item.Length; i++)
            {
                this.item[i].Load();
                if (this.item[i].ActiveThis)
                {
                    perkActives[activeCount] = this.item[i];
                    activeCount++;
                }
            }
        }

        /// <summary>
        /// Marks the perk bought and persists before sending the purchase event; no currency is
        /// changed here.
        /// </summary>
        public void boughtItem(int Index)
        {
            item[Index].ItemPurchase();
            AnalyticsManager.Instance.EventPerkBuy(item[Index].typePerk);
        }

        /// <summary>
        /// Unbought perks are ignored. If a slot already holds this perk's type, that slot switches
        /// to this perk; otherwise the perk takes the first empty slot.
        /// </summary>
        public void ActiveItem(int Index)
        {
            if (item[Index].bought == false)
            {
                return;
            }

            item[Index].ActiveThis = true;
            for (int i = 0; i < perkActives.Length; i++)
            {
                if (perkActives[i] != null && perkActives[i].typePerk == item[Index].typePerk)
                {
                    // Compared before the slot is overwritten, so re-activating the perk already
                    // in the slot keeps its flag true while a different previous occupant is
                    // deactivated.
                    perkActives[i].ActiveThis = perkActives[i] == item[Index];
                    perkActives[i] = item[Index];
                    Save();
                    return;
                }
            }

            for (int i = 0; i < perkActives.Length; i++)
            {
                if (perkActives[i] == null || String.IsNullOrEmpty(perkActives[i].Name))
                {
                    perkActives[i] = item[Index];
                    Save();
                    return;
                }
            }
        }

        /// <summary>
        /// Index is a slot index, not a perk index. The slot gets a blank placeholder rather than
        /// null; SortActivePerkItems can compact it later.
        /// </summary>
        public void DeactiveItem(int Index)
        {
            perkActives[Index].ActiveThis = false;
            perkActives[Index] = new Item();
            Save();
        }

        /// <summary>
        /// پرک های فعال را طوری مرتب می کنند که به ترتیب قرار بگیرند مثلا یه فعال و پشت سرش دوتا نال نباشد
        /// </summary>
        public void SortActivePerkItems()
        {
            if (perkActives.Length == 0)
            {
                return;
            }

            // Builds a new array of the same length with non-empty slots moved to the front in
            // their order and nulls after. Example: [null, A, placeholder] becomes [A, null,
            // null]. Code holding the old array still sees the old slots.
            Item[] sorted = new Item[perkActives.Length];
            int sortedCount = 0;
            for (int i = 0; i < perkActives.Length; i++)
            {
                if (perkActives[i] != null && !String.IsNullOrEmpty(perkActives[i].Name))
                {
                    sorted[sortedCount] = perkActives[i];
                    sortedCount++;
                }
            }

            perkActives = sorted;
        }
    }

    #endregion

    #region Gun

    /// <summary>
    /// One weapon category: its guns, each gun's purchase, unlock and upgrade state, and which gun
    /// is selected. The selected index key includes Category, so two GunClass sections need
    /// different Category values to keep separate selections.
    /// </summary>
    [Serializable]
    public class GunClass : IDBItem
    {
        public string Category;

        #region Item

        /// <summary>
        /// A gun whose stats grow linearly with upgradeLevel and whose model swaps to the upgrade
        /// prefab for that level.
        /// </summary>
        [Serializable]
        public class ItemClass : IDBItem
        {
            private const string BoughtKEY = "_Bought";
            public string name;
            public int Order;
            /// <summary>
            /// Persistence id, separate from the display name; every stored key for this gun is
            /// built from it, so changing it starts the gun from defaults.
            /// </summary>
            [SerializeField] private string KEY;
            public string persianName;
            public string BaseNamePrefabInResource;
            public bool justDirectBoughtIAP;
            public bool visible;
            public string ClassLevel;
            [SerializeField] private int BasePrice;

            public string GetName
            {
                get { return DatabaseManager.instance.settings.language == Settings.Language.English ? name : persianName; }
            }

            public int GetPrice => (int)(BasePrice * DatabaseManager.instance.ABtestFactorPrice);

            public int unlockStars;
            public int unlockPrice;
            public bool bought;
            [HideInInspector] public bool unlocked;
            public Sprite HUDDTargetIcon;
            public string UiIconResourceName;
            /// <summary>
            /// Both icon and model are loaded from Resources on every access.
            /// </summary>
            public Sprite UiIcon => Resources.Load<Sprite>(FolderUiSprite + UiIconResourceName);
            public GameObject BaseItem => Resources.Load<GameObject>(Folder + BaseNamePrefabInResource);

            /// <summary>
            /// Unlocked if bought, explicitly unlocked, or the star total reaches unlockStars; the
            /// star path is computed each call, not stored.
            /// </summary>
            public bool CheckUnlockState()
            {
                return bought || unlocked ||
                       DatabaseManager.instance.CurrencyProfile.StarsScore >=
                       unlockStars;
            }

            #region Upgrade

            [Serializable]
            public struct Upgrade
            {
                public string NamePrefabInResource;
                public int Price;
                public GameObject Item => Resources.Load<GameObject>(Folder + NamePrefabInResource);
            }

            [Header("Upgrade Section")] public Upgrade[] upgrades;
            public ParameterClass ShotRate;
            public ParameterClass accuracy;
            public ParameterClass reloadTime;
            public ParameterClass bulletPower;
            public ParameterClass magazineSize;
            [Space] public float SensitivityWeight;
            public ParameterClass maxZoom;

            /// <summary>
            /// Each stat is computed as _base + upgradeFactor * level.
            /// </summary>
            [Serializable]
            public class ParameterClass
            {
                public float _base;
                public float upgradeFactor;
            }

            public int upgradeLevel;

            #endregion

            [Serializable]
            public class MoreInfos
            {
                public int price;
            }

            private string TypeIndexKEY => BaseKEY + KEY + typeIndexKEY;

            private string UpgradeIndexKEY => BaseKEY + KEY + upgradeIndexKEY;
            /// <summary>
            /// Format template whose {0} is filled with KEY or KEYlock. Example with KEY X: bought
            /// is stored under Gun_X_X__Bought and unlocked under Gun_X_X_Lock__Bought.
            /// </summary>
            private string KEYBought => BaseKEY + KEY + "_{0}__Bought";
            public string KEYlock => KEY + "_Lock";
            public bool unlockedItem => CheckUnlockState();

            #region GameplayStats

            /// <summary>
            /// Level 0 uses the base prefab; level n uses upgrades[n - 1], so level 2 loads the
            /// second upgrade's prefab.
            /// </summary>
            public GameObject Item()
            {
                if (upgradeLevel > 0)
                {
                    return upgrades[upgradeLevel - 1].Item;
                }

                return BaseItem;
            }

            /// <summary>
            /// Current stat: _base 10, factor 2 and level 3 give 16.
            /// </summary>
            public float SpeedShot => (ShotRate._base + ShotRate.upgradeFactor * upgradeLevel);
            /// <summary>
            /// The Ugrade variants preview level + 1 clamped to the last upgrade index, so with 3
            /// upgrades at level 2 the preview equals the current value.
            /// </summary>
            public float SpeedShotUgrade => (ShotRate._base + ShotRate.upgradeFactor * Mathf.Clamp(upgradeLevel + 1, 0, upgrades.Length - 1));
            
            public float Accuracy => (accuracy._base + accuracy.upgradeFactor * upgradeLevel);
            public float AccuracyUgrade => (accuracy._base + accuracy.upgradeFactor * Mathf.Clamp(upgradeLevel + 1, 0, upgrades.Length - 1));
            
            public float ReloadTime => (reloadTime._base + reloadTime.upgradeFactor * upgradeLevel);
            public float ReloadTimeUgrade => (reloadTime._base + reloadTime.upgradeFactor * Mathf.Clamp(upgradeLevel + 1, 0, upgrades.Length - 1));
            
            public float BulletPower => (bulletPower._base + bulletPower.upgradeFactor * upgradeLevel);
            public float BulletPowerUgrade => (bulletPower._base + bulletPower.upgradeFactor * Mathf.Clamp(upgradeLevel + 1, 0, upgrades.Length - 1));
            
            public float MagazineSize => (magazineSize._base + magazineSize.upgradeFactor * upgradeLevel);
            public float MagazineSizeUgrade => (magazineSize._base + magazineSize.upgradeFactor * Mathf.Clamp(upgradeLevel + 1, 0, upgrades.Length - 1));
            
            public float MaxZoom => (maxZoom._base + maxZoom.upgradeFactor * upgradeLevel);
            
            public float MaxZoomUgrade => (maxZoom._base + maxZoom.upgradeFactor * Mathf.Clamp(upgradeLevel + 1, 0, upgrades.Length - 1));
            

            /// <summary>
            /// Target variants use level + 1 with no clamp, so at the last level they still add one
            /// more factor step.
            /// </summary>
            public float targetSpeedShot => (ShotRate._base + ShotRate.upgradeFactor * (upgradeLevel + 1));
            public float TargetMagazineSize => (magazineSize._base + magazineSize.upgradeFactor * (upgradeLevel + 1));
            public float TargetBulletPower => (bulletPower._base + bulletPower.upgradeFactor * (upgradeLevel + 1));
            public float TargetReloadTime => (reloadTime._base + reloadTime.upgradeFactor * (upgradeLevel + 1));
            public float TargetAccuracy => (accuracy._base + accuracy.upgradeFactor * (upgradeLevel + 1));

            #endregion

            #region ForUpdate

            /// <summary>
            /// Price of the next step; it is only meaningful while HaveUpgrade is true, because
            /// upgrades[upgradeLevel] is past the end at max level.
            /// </summary>
            public int NextUpgradePrice => upgrades[upgradeLevel].Price;

            /// <summary>
            /// True while upgradeLevel is below the number of upgrades; with 3 upgrades the level
            /// runs from 0 to 3.
            /// </summary>
            public bool HaveUpgrade => upgradeLevel < upgrades.Length;

            public bool HaveMoneyForUpgrade => DatabaseManager.instance.CurrencyProfile.Coin.Value > NextUpgradePrice;

            #endregion

            public bool UpgradePurchase()
            {
                if (upgradeLevel >= upgrades.Length)
                {
                    return false;
                }

                if (!HaveUpgrade)
                {
                    if (!HaveMoneyForUpgrade)
                        return false;
                }

                upgradeLevel++;
                Save();
                return true;
            }

            private const string typeIndexKEY = "_TypeIndex";
            private const string upgradeIndexKEY = "UpgradeIndex";
            
            public void Init()
            {
            }


            /// <summary>
            /// Builds the same three keys that Save writes, so any change to the key format must be
            /// made in both methods.
            /// </summary>
            public void Load()
            {
                PlayerPrefsHelper.GetBool(String.Format(KEYBought, KEY), ref bought);
                PlayerPrefsHelper.GetBool(String.Format(KEYBought, KEYlock), ref unlocked);
                PlayerPrefsHelper.GetInt(UpgradeIndexKEY, ref upgradeLevel);
            }


            public void Save()
            {
                PlayerPrefsHelper.SetBool(String.Format(KEYBought, KEY), bought);
                PlayerPrefsHelper.SetBool(String.Format(KEYBought, KEYlock), unlocked);
                PlayerPrefs.SetInt(UpgradeIndexKEY, upgradeLevel);
            }

            /// <summary>
            /// Unbought guns are ignored; for a bought one this only persists its flags, while the
            /// selected index lives in GunClass.
            /// </summary>
            public void Select()
            {
                if (bought == false)
                {
                    return;
                }

                Save();
            }

            /// <summary>
            /// Sends the purchase event, marks the gun bought and persists through Select; no
            /// currency is changed here.
            /// </summary>
            public void Purchase()
            {
                AnalyticsManager.Instance.EventBuyingGun(name);
                bought = true;
                Select();
                if (!DatabaseManager.instance.safe())
                {
                    PlayerPrefs.DeleteAll();
                    Application.Quit();
                }
            }

            public void UnlockItem(int typeIndex = 0)
            {
                unlocked = true;
                Save();
                if (!DatabaseManager.instance.safe())
                {
                    PlayerPrefs.DeleteAll();
                    Application.Quit();
                }
            }
        }

        #endregion

        #region Parameters

        public const int generalMaxValuePower = 50;
        public int GeneralMaxValuePower => generalMaxValuePower;

        public const int generalMaxValueMagazinSize = 80;
        public int GeneralMaxValueMagazinSize => generalMaxValueMagazinSize;

        public const float generalMaxValueReloadSpeed = 2.5f;
        public float GeneralMaxValueReloadSpeed => generalMaxValueReloadSpeed;

        public const float generalMaxValueShotRate = 1f;
        public float GeneralMaxValueShotRate => generalMaxValueShotRate;

        public const float generalMaxValueAccuracy = 1f;
        public float GeneralMaxValueAccuracy => generalMaxValueAccuracy;

        /// <summary>
        /// Applied to bullet power only when SetGunParametrs copies stats into a GunController.
        /// </summary>
        [HideInInspector] public float ABtestGunpowerFactor = 1f;

        #endregion

        #region DataKeys

        private const string Folder = "Guns/";
        private const string FolderUiSprite = "UI/Weapons_Image/";
        private const string BaseKEY = "Gun_";
        private const string IndexSelectedKEY = "_IndexSelected";

        #endregion

        public ItemClass[] Items;

        /// <summary>
        /// Position in the Order-sorted Items array, restored from PlayerPrefs by Load.
        /// </summary>
        public int Index { get; private set; }

        /// <summary>
        /// Selected gun; GetGunPrefab and SetGunParametrs read the same Items[Index].
        /// </summary>
        public ItemClass Current => Items[Index];
        private List<ItemClass> SortItems = new List<ItemClass>();
        /// <summary>
        /// Selection used when no index has been stored yet.
        /// </summary>
        [SerializeField] private int startGunIndex = 1;
        /// <summary>
        /// Names in inspector order, captured just before sorting so the original order can still
        /// be mapped to names.
        /// </summary>
        [HideInInspector] public string[] GetUnSortedAllGunsNamePlay;

        public string[] GetUnSortedAllGunsNameEditor
        {
            get
            {
                string[] temp = new string[Items.Length];
                for (int i = 0; i < Items.Length; i++)
                {
                    temp[i] = Items[i].name;
                }

                return temp;
            }
        }

        /// <summary>
        /// Records names in inspector order, then reorders Items in place by Order. OrderBy is
        /// stable, so guns with equal Order keep their inspector order; Orders 3, 1, 2 end as 1, 2,
        /// 3.
        /// </summary>
        private void SortList()
        {
            GetUnSortedAllGunsNamePlay = new string[Items.Length];
            for (int i = 0; i < Items.Length; i++)
            {
                GetUnSortedAllGunsNamePlay[i] = Items[i].name;
            }

            SortItems = Items.OrderBy(x => x.Order).ToList();
            for (int i = 0; i < SortItems.Count; i++)
            {
                Items[i] = SortItems[i];
            }
        }

        public string[] ItemsName
        {
            get
            {
                string[] tempNames = new string[Items.Length];
                for (int i = 0; i < Items.Length; i++)
                {
                    tempNames[i] = Items[i].name;
                }

                return tempNames;
            }
        }

        /// <summary>
        /// Only a bought gun can be selected; otherwise returns false with Index unchanged, and on
        /// success persists the whole section.
        /// </summary>
        public bool Select(int index)
        {
            if (!Items[index].bought)
            {
                return false;
            }

            Index = index;
            Save();
            return true;
        }


        #region Base

        public void Init()
        {
            SortList();
        }

        /// <summary>
        /// The selected index key joins Gun_, _IndexSelected and Category; every gun's flags are
        /// written too.
        /// </summary>
        public void Save()
        {
            PlayerPrefs.SetInt(BaseKEY + IndexSelectedKEY + Category, Index);
            for (int i = 0; i < Items.Length; i++)
            {
                Items[i].Save();
            }
        }

        public void Load()
        {
            Index = PlayerPrefs.GetInt(BaseKEY + IndexSelectedKEY + Category, startGunIndex);
            for (int i = 0; i < Items.Length; i++)
            {
                Items[i].Load();
            }
        }

        #endregion

        #region ForEditor

        /// <summary>
        /// set new select gun on store
        /// </summary>
        public void SetGun(int GetIndex)
        {
            // Index changes even if the gun is not bought; the item's Select only skips its own
            // save then, and the following Save writes all guns anyway.
            Items[GetIndex].Select();
            Index = GetIndex;
            Save();
        }

        #endregion

        #region ForGamePlay

        public GameObject GetGunPrefab()
        {
            return Items[Index].Item();
        }

        /// <summary>
        /// Goes through Purchase, so one purchase analytics event is sent per gun.
        /// </summary>
        public void UnlockAllGun()
        {
            for (int i = 0; i < Items.Length; i++)
            {
                Items[i].Purchase();
            }
        }

        #endregion

        #region ForUI

        public GameObject GetUIGunPrefab(int GetCurrentGun)
        {
            return Items[GetCurrentGun].Item();
        }

        /// <summary>
        /// Copies the selected gun's computed stats into the object's GunController, which must be
        /// present on that object. Magazine size is truncated to int (12.8 becomes 12) and bullet
        /// power is multiplied by ABtestGunpowerFactor.
        /// </summary>
        public void SetGunParametrs(GameObject gunObject)
        {
            GunController tempController = gunObject.GetComponent<GunController>();
            tempController.ShootingSpeedRate = Items[Index].SpeedShot;
            tempController.MagazineSize = (int)Items[Index].MagazineSize;
            tempController.Power = Items[Index].BulletPower * ABtestGunpowerFactor;
            tempController.ReloadSpeed = Items[Index].ReloadTime;
            tempController.Pointer = Items[Index].HUDDTargetIcon;
            tempController.MaxZoom = Items[Index].MaxZoom;
            tempController.SensitivityWeight = Items[Index].SensitivityWeight;
            tempController.Accuracy = Items[Index].Accuracy;
        }

        public void GetHandGunParameters()
        {
        }

        public void GetMachineGunParameters()
        {
        }

        #endregion
    }

    #endregion

    #region Characters

    /// <summary>
    /// Characters, each with several custom types that are bought and selected separately; the
    /// section tracks the selected character and each character tracks its active type.
    /// </summary>
    [Serializable]
    public class CharactersClass : IDBItem
    {
        private const string PrefabAdress = "Characters/";
        private const string BaseKEY = "Character_";
        private const string IndexSelectedKEY = "_IndexSelected";

        [Serializable]
        public class CharacterItems : IDBItem
        {
            [Serializable]
            public class CharacterCustomType
            {
                public string name;
                public int price;
                public Sprite icon;
                /// <summary>
                /// Loads from Characters/ plus the type's name on each access, so the type's name
                /// is both its prefab name and part of its keys.
                /// </summary>
                public GameObject Item => Resources.Load<GameObject>(PrefabAdress + name);
                public bool bought;
                public int unlockStars;
                [HideInInspector] public bool unlocked;

                public bool CheckUnlockState()
                {
                    return bought || unlocked ||
                           DatabaseManager.instance.CurrencyProfile.StarsScore >= unlockStars;
                }

                /// <summary>
                /// Inspector range only; values set from code are not clamped.
                /// </summary>
                [Range(1, 3)] public float Power=1f;
                [Range(1, 2)] public float SpeedFactor=1f;
            }

            public string name;
            public string persianName;
            public int Order;
            public CharacterCustomType[] characterTypes;
            [SerializeField] private int activeTypeIndex;

            public string GetName
            {
                get
                {
                    return DatabaseManager.instance.settings.language == Settings.Language.English ? name : persianName;
                }
            }

            /// <summary>
            /// Template filled with the type's name: character X with type Y stores bought under
            /// Character_X_Y_ and unlocked under Character_X_YCharacter__Lock_.
            /// </summary>
            private string KEYBought => BaseKEY + name + "_{0}_";
            public string KEYlock => "Character__Lock";
            private string TypeIndexKEY => BaseKEY + name + "_TypeIndex";
            /// <summary>
            /// Active type, chosen by the stored activeTypeIndex.
            /// </summary>
            public CharacterCustomType TypeNow => characterTypes[activeTypeIndex];

            public int characterTypeActiveIndex
            {
                get { return activeTypeIndex; }
            }

            public GameObject prefabObjectItem
            {
                get { return characterTypes[activeTypeIndex].Item; }
            }

            /// <summary>
            /// if have first type unlock this item
            /// </summary>
            public bool CheckUnlock()
            {
                // When type 0 qualifies, its unlocked flag is written so later checks no longer
                // depend on the star total.
                if (!characterTypes[0].CheckUnlockState())
                {
                    return false;
                }

                UnlockItem(0);
                return true;
            }

            /// <summary>
            /// Sets and persists the chosen type's unlocked flag.
            /// </summary>
            public void UnlockItem(int typeIndex = 0)
            {
                characterTypes[typeIndex].unlocked = true;
                Save();
                if (!DatabaseManager.instance.safe())
                {
                    PlayerPrefs.DeleteAll();
                    Application.Quit();
                }
            }

            public void Init()
            {
            }


            public void Load()
            {
                for (int i = 0; i < characterTypes.Length; i++)
                {
                    PlayerPrefsHelper.GetBool(String.Format(KEYBought, characterTypes[i].name),
                        ref characterTypes[i].bought);
                    PlayerPrefsHelper.GetBool(String.Format(KEYBought, characterTypes[i].name + KEYlock), ref characterTypes[i].unlocked);
                }

                PlayerPrefsHelper.GetInt(TypeIndexKEY, ref activeTypeIndex);
            }


            public void Save()
            {
                for (int i = 0; i < characterTypes.Length; i++)
                {
                    PlayerPrefsHelper.SetBool(String.Format(KEYBought, characterTypes[i].name),
                        characterTypes[i].bought);
                    PlayerPrefsHelper.SetBool(String.Format(KEYBought, characterTypes[i].name + KEYlock),
                        characterTypes[i].unlocked);
                }

                PlayerPrefs.SetInt(TypeIndexKEY, activeTypeIndex);
            }

            /// <summary>
            /// Only a bought type becomes active; the active index is stored per character.
            /// </summary>
            public void Select(int typeIndex = 0)
            {
                if (characterTypes[typeIndex].bought == false)
                {
                    return;
                }

                activeTypeIndex = typeIndex;
                Save();
            }

            /// <summary>
            /// Sends the purchase event, marks the type bought and makes it the active type.
            /// </summary>
            public void Purchase(int typeIndex = 0)
            {
                AnalyticsManager.Instance.EventBuyingCharacter(name);
                characterTypes[typeIndex].bought = true;
                Select(typeIndex);
                if (!DatabaseManager.instance.safe())
                {
                    PlayerPrefs.DeleteAll();
                    Application.Quit();
                }
            }
        }

        public CharacterItems[] characterItems;
        private List<CharacterItems> SortItems = new List<CharacterItems>();

        /// <summary>
        /// Position in the Order-sorted characterItems, loaded with a default of 0.
        /// </summary>
        public int Index { get; private set; }

        public CharacterItems CurrentActiveCharacterItem => characterItems[Index];


        public void Init()
        {
            SortList();
        }

        /// <summary>
        /// Same stable in-place sort by Order as the gun section; no unsorted name list is kept
        /// here.
        /// </summary>
        private void SortList()
        {
            SortItems = characterItems.OrderBy(x => x.Order).ToList();
            for (int i = 0; i < SortItems.Count; i++)
            {
                characterItems[i] = SortItems[i];
            }
        }


        public void Save()
        {
            PlayerPrefs.SetInt(BaseKEY + IndexSelectedKEY, Index);
            for (int i = 0; i < characterItems.Length; i++)
            {
                characterItems[i].Save();
            }
        }

        public void Load()
        {
            Index = PlayerPrefs.GetInt(BaseKEY + IndexSelectedKEY);
            for (int i = 0; i < characterItems.Length; i++)
            {
                characterItems[i].Load();
            }
        }

        #region Base

        /// <summary>
        /// Checks whether the target character's currently active type is bought, not type 0.
        /// </summary>
        public bool Select(int index)
        {
            if (characterItems[index].TypeNow.bought == false)
            {
                return false;
            }

            Index = index;
            Save();
            return true;
        }

        #endregion

        #region ForEditor

        /// <summary>
        /// Editor helper; the new Index is not saved here, and a character whose type 0 is unbought
        /// keeps its previous active type.
        /// </summary>
        public void SetChar(int GetIndex)
        {
            characterItems[GetIndex].Select();
            Index = GetIndex;
        }

        /// <summary>
        /// Buys type 0 of each character through Purchase, sending one event per character.
        /// </summary>
        public void UnlockAllCharacters()
        {
            for (int i = 0; i < characterItems.Length; i++)
            {
                characterItems[i].Purchase();
            }
        }

        #endregion

        #region ForGamePlay

        public GameObject GetCharPrefab()
        {
            return characterItems[Index].prefabObjectItem;
        }

        /// <summary>
        /// Speed and power are read from type 0, whatever type is active.
        /// </summary>
        public float GetCharSpeed()
        {
            return characterItems[Index].characterTypes[0].SpeedFactor;
        }

        public float GetCharPower()
        {
            return characterItems[Index].characterTypes[0].Power;
        }

        #endregion

        #region ForUI

        public float GetCharSpeedForUI(int GetIndex)
        {

            return  characterItems[GetIndex].characterTypes[0].SpeedFactor;
        }

        public float GetCharPowerForUI(int GetIndex)
        {
            return  characterItems[GetIndex].characterTypes[0].Power;
        }

        #endregion
    }

    #endregion

    #region Store

    /// <summary>
    /// Purchase log kept as one colon-separated string of product ids, plus the pack and no-ads
    /// product definitions.
    /// </summary>
    [Serializable]
    public class StoreClass : IDBItem
    {
        [Serializable]
        public class CurrencyPackItem
        {
            public string itemId;
            public int currencyCount;
            public int price;
        }

        [Serializable]
        public class NoAdsItem
        {
            public int price;
            public string itemId;

            public void Bought()
            {
                DatabaseManager.instance.Profile.BuyNoForceAds();
            }
        }

        private const string StoreCount = "StoreCount";
        [HideInInspector] public string StoreIAP;
        public CurrencyPackItem[] currencyPackItems;
        public NoAdsItem noAdsItem;

        [HideInInspector] public string[] StoreIAPArray => StoreIAP.Split(':');

        /// <summary>
        /// Checks for empty first because splitting an empty string still returns one element.
        /// </summary>
        [HideInInspector]
        public int StoreIAPcounter => string.IsNullOrEmpty(StoreIAP) ? 0 : StoreIAPArray.Length;

        /// <summary>
        /// Appends with a colon separator and persists. Example: empty, then a, then b gives a:b
        /// and a counter of 2.
        /// </summary>
        public void SaveIAPCount(string productName)
        {
            if (String.IsNullOrEmpty(StoreIAP))
            {
                StoreIAP = productName;
            }
            else
            {
                StoreIAP = StoreIAP + ":" + productName;
            }

            Save();
        }


        public void Init()
        {
        }


        public void Save()
        {
            PlayerPrefs.SetString(StoreCount, StoreIAP);
        }

        /// <summary>
        /// Keeps the in-memory log when nothing has been stored yet.
        /// </summary>
        public void Load()
        {
            if (PlayerPrefs.HasKey(StoreCount))
                StoreIAP = PlayerPrefs.GetString(StoreCount);
        }
    }

    #endregion

    #region Settings

    [Serializable]
    public class Settings : IDBItem
    {
        public bool testMode;
        public float FXSoundVolume;
        public float MusicVolume;
        public float Sensitivity;
        public int QualityIndex;
        private const string FXAudioVolumeKey = "Settings_FXAudioVolume";
        private const string MusicVolumeKey = "Settings_MusicVolume";
        private const string QualityIndexKey = "Settings_QualityIndex";
        private const string SensitivityKey = "Settings_Sensitivity";
        private const string GSensorControllerKey = "Settings_GSensorController";

        public enum Language
        {
            English,
            Persian
        }

        public Language language;

        public void Init()
        {
        }


        /// <summary>
        /// Volumes default to 1; sensitivity defaults to 0.7 for a new user and 1 otherwise, used
        /// only when no value is stored.
        /// </summary>
        public void Load()
        {
            FXSoundVolume = PlayerPrefs.GetFloat(FXAudioVolumeKey, 1);
            MusicVolume = PlayerPrefs.GetFloat(MusicVolumeKey, 1);
            Sensitivity = PlayerPrefs.GetFloat(SensitivityKey, DatabaseManager.instance.newUser ? .7f : 1);
            // New users get a quality level from system memory in megabytes: above 3500 gives 2,
            // above 1500 gives 1, else 0, so 2048 gives 1. It is saved at once so later launches
            // read it back.
            if (DatabaseManager.instance.newUser)
            {
                var tempMemory = SystemInfo.systemMemorySize;
                QualityIndex = tempMemory > 3500 ? 2 : tempMemory > 1500 ? 1 : 0;
                Save();
            }
            else
            {
                QualityIndex = PlayerPrefs.GetInt(QualityIndexKey, 2);
            }

            // Applied on every load, so the stored index takes effect at startup.
            QualitySettings.SetQualityLevel(QualityIndex);
        }


        public void Save()
        {
            PlayerPrefs.SetFloat(FXAudioVolumeKey, FXSoundVolume);
            PlayerPrefs.SetFloat(MusicVolumeKey, MusicVolume);
            PlayerPrefs.SetFloat(SensitivityKey, Sensitivity);
            PlayerPrefs.SetInt(QualityIndexKey, QualityIndex);
        }
    }

    #endregion

    #region Version

    /// <summary>
    /// Stores two version thresholds set through SetVersion and compares the running app version
    /// against them.
    /// </summary>
    [Serializable]
    public class Version : IDBItem
    {
        public float normalUpdateVersion;
        public float forceUpdateVersion;

        private const string VersionNormalUpdate = "VersionNormalUpdate";
        private const string VersionForceUpdate = "VersionForceUpdate";

        public void SetVersion(float normal, float force)
        {
            normalUpdateVersion = normal;
            forceUpdateVersion = force;
            Save();
        }

        /// <summary>
        /// Parses Application.version as a float with invariant culture, so 1.5 reads the same on
        /// every locale; a value like 1.2.3 is not a valid float and makes float.Parse throw. True
        /// when the app version is at least the threshold, e.g. 1.5 against 1.4.
        /// </summary>
        public bool CheckNormalUpdate()
        {
            return (float.Parse(Application.version, System.Globalization.CultureInfo.InvariantCulture) >= normalUpdateVersion);
        }

        public bool CheckForceUpdate()
        {
            return (float.Parse(Application.version, System.Globalization.CultureInfo.InvariantCulture) >= forceUpdateVersion);
        }

        public void Init()
        {
        }

        public void Save()
        {
            PlayerPrefs.SetFloat(VersionNormalUpdate, normalUpdateVersion);
            PlayerPrefs.SetFloat(VersionForceUpdate, forceUpdateVersion);
        }

        public void Load()
        {
            // Both default to 0, so both checks pass until thresholds are stored.
            normalUpdateVersion = PlayerPrefs.GetFloat(VersionNormalUpdate, 0);
            forceUpdateVersion = PlayerPrefs.GetFloat(VersionForceUpdate, 0);
        }
    }

    #endregion

    #region Chapter

    /// <summary>
    /// Chapter and level progression: per-level star targets, coin rewards, selection guarded by
    /// star and completion locks, and endless and zombie wave records.
    /// </summary>
    [Serializable]
    public class Chapter : IDBItem
    {
        private const string Folder = "Levels/";
        private const string SpriteFolder = "UI/ChapterMaps/";

        public enum StarTarget
        {
            Done,
            TimeRemain,
            Health,
            Headshot,
            HandGunKill,
            MachineGunKill,
            GrenadeKill,
            DestroyObstacle,
            KillAllByHandgun,
            KillAllByMachinegun,
            HeadshotWithHandgun,
            HeadshotWithMachinegun,
            AccuracyShooting,
            UseXGrenade,
            UseXArtillary,
            DoNotUseMachinegun,
            DoNotUseSpecialPerk,
            DoNotUseGreanade,
            DoNotUseArtillary,
            UseSpecificHandgun,
            UseSpecificMachinegun,
            UseSpecificPerk,
            UseSpecificCharacter,
            FinishedLevelForXTime
        }

        /// <summary>
        /// One format template per StarTarget; GetDescription fills {0} with the target value or,
        /// for the specific-item targets, with a name looked up using that value as an index.
        /// </summary>
        [Serializable]
        public struct StarsDescription
        {
            public string Done;
            public string TimeRemain;
            public string Health;
            public string Headshot;
            public string HandGunKill;
            public string MachineGunKill;
            public string GrenadeKill;
            public string DestroyObstacle;
            public string KillAllByHandgun;
            public string KillAllByMachinegun;
            public string HeadshotWithHandgun;
            public string HeadshotWithMachinegun;
            public string AccuracyShooting;
            public string UseXGrenade;
            public string UseXArtillary;
            public string DoNotUseMachinegun;
            public string DoNotUseSpecialPerk;
            public string DoNotUseGreanade;
            public string DoNotUseArtillary;
            public string UseSpecificHandgun;
            public string UseSpecificMachinegun;
            public string UseSpecificPerk;
            public string UseSpecificCharacter;
            public string FinishedLevelForXTime;

            public string GetDescription(StarTarget type, int value)
            {
                switch (type)
                {
                    case StarTarget.Done:
                        return Done;
                    case StarTarget.TimeRemain:
                        return string.Format(TimeRemain, value);
                    case StarTarget.Health:
                        return string.Format(Health, value);
                    case StarTarget.Headshot:
                        return string.Format(Headshot, value);
                    case StarTarget.HandGunKill:
                        return string.Format(HandGunKill, value);
                    case StarTarget.MachineGunKill:
                        return string.Format(MachineGunKill, value);
                    case StarTarget.GrenadeKill:
                        return string.Format(GrenadeKill, value);
                    case StarTarget.DestroyObstacle:
                        return string.Format(DestroyObstacle, value);
                    case StarTarget.KillAllByHandgun:
                        // Kill-all and do-not-use templates take no argument, so value is ignored
                        // for them.
                        return string.Format(KillAllByHandgun);
                    case StarTarget.KillAllByMachinegun:
                        return string.Format(KillAllByMachinegun);
                    case StarTarget.HeadshotWithHandgun:
                        return string.Format(HeadshotWithHandgun, value);
                    case StarTarget.HeadshotWithMachinegun:
                        return string.Format(HeadshotWithMachinegun, value);
                    case StarTarget.AccuracyShooting:
                        return string.Format(AccuracyShooting, value);
                    case StarTarget.UseXGrenade:
                        return string.Format(UseXGrenade, value);
                    case StarTarget.UseXArtillary:
                        return string.Format(UseXArtillary, value);
                    case StarTarget.DoNotUseMachinegun:
                        return string.Format(DoNotUseMachinegun);
                    case StarTarget.DoNotUseSpecialPerk:
                        // Here value is a perk index and must lie within the perk array.
                        return string.Format(DoNotUseSpecialPerk, instance.perk.item[value].GetName);
                    case StarTarget.DoNotUseGreanade:
                        return string.Format(DoNotUseGreanade);
                    case StarTarget.DoNotUseArtillary:
                        return string.Format(DoNotUseArtillary);
                    case StarTarget.UseSpecificHandgun:
                        return string.Format(UseSpecificHandgun, instance.HandGunsProfile.Items[value].GetName);
                    case StarTarget.UseSpecificMachinegun:
                        return string.Format(UseSpecificMachinegun, instance.MachinGunsProfile.Items[value].GetName);
                    case StarTarget.UseSpecificPerk:
                        return string.Format(UseSpecificPerk, instance.perk.item[value].GetName);
                    case StarTarget.UseSpecificCharacter:
                        return string.Format(UseSpecificCharacter,
                            (instance.settings.language == Settings.Language.English
                                ? instance.CharactersProfile.characterItems[value].name
                                : instance.CharactersProfile.characterItems[value].persianName));
                    case StarTarget.FinishedLevelForXTime:
                        return string.Format(FinishedLevelForXTime, value);
                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// Multiplies every coin amount returned by GetRemainReward and GetNewRewardCount,
        /// truncated to int.
        /// </summary>
        [HideInInspector] public float ABtestRewardFactor = 1f;
        [Serializable]
        public class Item
        {
            [Serializable]
            public class LevelItems
            {
                [SerializeField] private string nameInResource;

                [Space] [SerializeField] private string LevelTitleEnglish;
                [SerializeField] [Multiline] private string LevelTitlePersian;

                public string GetLevelName => instance.settings.language == Settings.Language.English
                    ? LevelTitleEnglish
                    : LevelTitlePersian;

                public Vector2 LevelUILocation;
                public Sprite LevelUIIcon;
                public bool LockLevel;
                /// <summary>
                /// Completed-play counter, incremented by Reward and written by Chapter.Save.
                /// </summary>
                public int FinishedRound;

                [Serializable]
                public class Star
                {
                    public enum targetType
                    {
                        DoneLevel,
                        LessTime,
                        HeadShot,
                        HandGun
                    }
                    [Serializable]
                    public struct Target
                    {
                        public StarTarget starType;
                        public int starTarget;
                        public bool done;
                        /// <summary>
                        /// Reads the templates through the static instance, so the singleton must
                        /// exist.
                        /// </summary>
                        public string GetDescription => instance.Chapters.starsDescription.GetDescription(starType, starTarget);
                    }
                    /// <summary>
                    /// Target 0 is treated as level completion by SetTargetDone and
                    /// GetRemainExtraStars; the others are extra stars.
                    /// </summary>
                    public Target[] targets;

                    /// <summary>
                    /// Extra stars earned since the last Reward; only first completions of targets
                    /// 1 and up add to it, and Reward resets it.
                    /// </summary>
                    public int NewGainStars;

                    /// <summary>
                    /// Marking an already-done target again adds nothing. Completing target 0
                    /// checks whether the XP level rose and, if so, sends the dimension event once
                    /// and stores the new level.
                    /// </summary>
                    public void SetTargetDone(int index)
                    {
                        if (index != 0)
                        {
                            if (!targets[index].done)
                            {
                                ++NewGainStars;
                            }
                        }

                        targets[index].done = true;

                        if (index == 0)
                        {
                            if (Instance.CurrencyProfile.CurrentXPLevel() > Instance.CurrencyProfile.currentLevel)
                            {
                                AnalyticsManager.Instance.NewDimension01();
                                Instance.CurrencyProfile.currentLevel = Instance.CurrencyProfile.CurrentXPLevel();
                            }
                        }
                    }

                    public int GetStarsDone
                    {
                        get
                        {
                            int output = 0;
                            for (int i = 0; i < targets.Length; i++)
                            {
                                if (targets[i].done)
                                {
                                    output++;
                                }
                            }

                            return output;
                        }
                    }

                    public bool ChecktStarDone(int targetStar)
                    {
                        return targets[targetStar].done;
                    }

                    public bool[] GetStars()
                    {
                        bool[] output = new bool[targets.Length];
                        for (int i = 0; i < targets.Length; i++)
                        {
                            output[i] = targets[i].done;
                        }

                        return output;
                    }

                    /// <summary>
                    /// Decodes the decimal digit pattern written by Chapter.Save: digit i from the
                    /// right is target i. Example: 101 marks targets 0 and 2 done and 1 not done.
                    /// Targets past the number's digit count are not done, so 10 with three targets
                    /// gives false, true, false.
                    /// </summary>
                    public void Load(int starsValue)
                    {
                        string tempData = starsValue.ToString();
                        for (int i = 0; i < targets.Length; i++)
                        {
                            if (i < tempData.Length)
                            {
                                if (tempData[tempData.Length - i - 1] == '1')
                                {
                                    targets[i].done = true;
                                }
                                else
                                {
                                    targets[i].done = false;
                                }
                            }
                            else
                            {
                                targets[i].done = false;
                            }
                        }
                    }

                    /// <summary>
                    /// Extra stars still open: with target 0 done, every target not done; otherwise
                    /// every target except target 0. Example: 3 targets, none done, gives 2.
                    /// </summary>
                    public float GetRemainExtraStars
                    {
                        get { return targets[0].done ? targets.Length - GetStarsDone : targets.Length - 1; }
                    }
                }

                public Star Stars;

                /// <summary>
                /// Keys come from nameInResource, so two levels with the same resource name share
                /// stored progress.
                /// </summary>
                public string KeyStar => nameInResource + "_Star";
                public string KeyFinishedRound => nameInResource + "_FinishedRound";
                public GameObject Item => Resources.Load<GameObject>(Folder + nameInResource);
                /// <summary>
                /// Looks for any done target whose type is Done, not specifically target 0.
                /// </summary>
                public bool Done
                {
                    get
                    {
                        bool output = false;
                        foreach (var item in Stars.targets)
                        {
                            if (item.done && item.starType == StarTarget.Done)
                            {
                                output = true;
                            }
                        }

                        return output;
                    }
                }

                /// <summary>
                /// Coin reward for completing the level, coins per extra star, and the percentage
                /// of reward paid when a calculation yields nothing else.
                /// </summary>
                [Space] public int reward = 1000;
                public int rewardStars = 500;
                public int rewardExtraPercent = 10;
            }

            public string ChapterEnglishName;

            public string ChapterPersianName;

            private string GetMissionChapterName =>
                instance.settings.language == Settings.Language.English ? ChapterEnglishName : ChapterPersianName;

            /// <summary>
            /// Picks the name by GameManager's current mode: Mission uses the chapter's own name,
            /// Zombie the zombie entry, any other mode the endless entry.
            /// </summary>
            public string GetChapterName => GameManager.instance.gameMod == GameManager.GameMod.Mission ? GetMissionChapterName : (GameManager.instance.gameMod == GameManager.GameMod.Zombie ? zombie.GetZombieChapterName : endLess.GetEndlessChapterName);
           
            public int neededStars;
            [SerializeField] private string SpriteNameInResource;
            public Sprite ChapterSprite => Resources.Load<Sprite>(SpriteFolder + SpriteNameInResource);
            /// <summary>
            /// Done targets across this chapter's levels; the currency section sums this over
            /// chapters.
            /// </summary>
            public int StarsScore
            {
                get
                {
                    int output = 0;
                    for (int i = 0; i < Levels.Length; i++)
                    {
                        output += Levels[i].Stars.GetStarsDone;
                    }

                    return output;
                }
            }

            [SerializeField] private string loactionMenuInResource;

            public GameObject MainMenu3DLocation =>
                Resources.Load<GameObject>("Location/" + loactionMenuInResource);

            public LevelItems[] Levels;
            public EndLess endLess;
            public Zombie zombie;

            [Serializable]
            public class EndLess
            {
                [SerializeField] private string nameInResource;

                [Space] public string ChapterEnglishName;
                public string ChapterPersianName;

                public string GetEndlessChapterName => instance.settings.language == Settings.Language.English
                    ? ChapterEnglishName
                    : ChapterPersianName;

                [Space] public string LevelTitleEnglish;
                public string LevelTitlePersian;

                public string GetLevelName => instance.settings.language == Settings.Language.English
                    ? LevelTitleEnglish
                    : LevelTitlePersian;

                public Vector2 LevelUILocation;
                public Sprite LevelUIIcon;
                [SerializeField] private string SpriteNameInResource;
                public Sprite ChapterSprite => Resources.Load<Sprite>(SpriteFolder + SpriteNameInResource);
                public GameObject Item => Resources.Load<GameObject>(Folder + nameInResource);

                /// <summary>
                /// The mode exists for this chapter only when a resource name is set.
                /// </summary>
                public bool checkItem => !String.IsNullOrEmpty(nameInResource);

                public int reward = 5000;
            }

            [Serializable]
            public class Zombie
            {
                [SerializeField] private string nameInResource;

                [Space] public string ChapterEnglishName;
                public string ChapterPersianName;

                public string GetZombieChapterName => instance.settings.language == Settings.Language.English
                    ? ChapterEnglishName
                    : ChapterPersianName;

                [Space] public string LevelTitleEnglish;
                public string LevelTitlePersian;

                public string GetLevelName => instance.settings.language == Settings.Language.English
                    ? LevelTitleEnglish
                    : LevelTitlePersian;

                public Vector2 LevelUILocation;
                public Sprite LevelUIIcon;
                [SerializeField] private string SpriteNameInResource;
                public Sprite ChapterSprite => Resources.Load<Sprite>(SpriteFolder + SpriteNameInResource);
                public GameObject Item => Resources.Load<GameObject>(Folder + nameInResource);

                public bool checkItem => !String.IsNullOrEmpty(nameInResource);

                public int reward = 5000;
            }

            /// <summary>
            /// Each property read loads the sprite again before unloading it, releasing the sprite
            /// assets of the chapter and both modes.
            /// </summary>
            public void UnloadAssets()
            {
                Resources.UnloadAsset(ChapterSprite);
                Resources.UnloadAsset(endLess.ChapterSprite);
                Resources.UnloadAsset(zombie.ChapterSprite);
            }

            public bool CheckZombieExist()
            {
                return zombie.checkItem;
            }

            public bool CheckEndlessExist()
            {
                return endLess.checkItem;
            }
        }

        /// <summary>
        /// Served by CurrentLevel instead of a chapter level until a new user finishes the
        /// tutorial.
        /// </summary>
        public Item.LevelItems tutorial;
        public Item[] Items;
        public int currentChapterIndex;
        public int currentLevelIndex;

        /// <summary>
        /// Best wave per chapter, sized by Init; Load and the save methods index them by chapter.
        /// </summary>
        private int[] WaveRecords;
        private int[] ZombieRecords;

        public StarsDescription starsDescription;

        private const string KEYWave = "KEYWave";
        private const string KEYZombie = "KEYZombie";

        /// <summary>
        /// Chapter 0 and test mode are never locked; other chapters lock while the star total is
        /// below neededStars.
        /// </summary>
        public bool ChapterStarLock()
        {
            if (currentChapterIndex == 0 || instance.settings.testMode)
            {
                return false;
            }

            return Items[currentChapterIndex].neededStars > instance.CurrencyProfile.StarsScore;
        }

        /// <summary>
        /// True for chapter 0 or in test mode; otherwise the previous chapter's last level must be
        /// done.
        /// </summary>
        public bool LastChapterDone()
        {
            if (currentChapterIndex == 0 || instance.settings.testMode)
            {
                return true;
            }

            return Items[currentChapterIndex - 1].Levels[Items[currentChapterIndex - 1].Levels.Length - 1].Done;
        }

        public int ChapterNeededStar => Items[currentChapterIndex].neededStars;

        public GameObject GetItem => CurrentLevel.Item;

        public GameObject GetEndLessItem => Items[currentChapterIndex].endLess.Item;

        public GameObject GetZombieItem => Items[currentChapterIndex].zombie.Item;

        /// <summary>
        /// Sprite follows GameManager's mode the same way GetChapterName does.
        /// </summary>
        public Sprite GetSpriteItem
        {
            get
            {
                if (GameManager.instance.gameMod == GameManager.GameMod.Mission)
                {
                    return Items[currentChapterIndex].ChapterSprite;
                }
                else if (GameManager.instance.gameMod == GameManager.GameMod.Zombie)
                {
                    return Items[currentChapterIndex].zombie.ChapterSprite;
                }
                else
                    return Items[currentChapterIndex].endLess.ChapterSprite;
            }
        }

        /// <summary>
        /// The reward methods index Items directly rather than going through this property, so they
        /// act on the chapter level even during the tutorial.
        /// </summary>
        public Item.LevelItems CurrentLevel
        {
            get
            {
                if (instance.newUser && !instance.tutorialDone)
                {
                    return tutorial;
                }

                return Items[currentChapterIndex].Levels[currentLevelIndex];
            }
        }

        public Item CurrentChapter => Items[currentChapterIndex];


        /// <summary>
        /// Coins still available on the current level: before completion, reward plus rewardStars
        /// per open extra star; after, only the star part. Example: reward 1000, rewardStars 500,
        /// three targets none done gives 1000 + 500 * 2 = 2000. When that is 0 the level pays
        /// rewardExtraPercent of reward instead, 10 percent of 1000 = 100, then the A/B factor
        /// applies.
        /// </summary>
        public int GetRemainReward()
        {
            int rewardDoneCountTemp = Items[currentChapterIndex].Levels[currentLevelIndex].reward;
            int starsCountTemp = Items[currentChapterIndex].Levels[currentLevelIndex].rewardStars;
            int inputTemp = 0;
            if (!Items[currentChapterIndex].Levels[currentLevelIndex].Done)
                inputTemp = rewardDoneCountTemp +
                            (int)(starsCountTemp * Items[currentChapterIndex].Levels[currentLevelIndex].Stars
                                .GetRemainExtraStars);
            else
                inputTemp = (int)(starsCountTemp * Items[currentChapterIndex].Levels[currentLevelIndex].Stars
                    .GetRemainExtraStars);
            if (inputTemp == 0)
            {
                inputTemp = (int)(Items[currentChapterIndex].Levels[currentLevelIndex].rewardExtraPercent / 100f *
                                  rewardDoneCountTemp);
            }

            return (int)(inputTemp * ABtestRewardFactor);
        }

        /// <summary>
        /// Coins for the run just finished: firstTime adds the completion reward to rewardStars per
        /// newly gained star, so one new star on a first clear gives 1500 with the defaults; a run
        /// with nothing new falls back to the percentage, 100 with the defaults.
        /// </summary>
        public int GetNewRewardCount(bool firstTime)
        {
            int rewardDoneCountTemp = Items[currentChapterIndex].Levels[currentLevelIndex].reward;
            int starsCountTemp = Items[currentChapterIndex].Levels[currentLevelIndex].rewardStars;
            int inputTemp = 0;
            if (firstTime)
                inputTemp = rewardDoneCountTemp +
                            starsCountTemp * Items[currentChapterIndex].Levels[currentLevelIndex].Stars
                                .NewGainStars;
            else
                inputTemp = starsCountTemp * Items[currentChapterIndex].Levels[currentLevelIndex].Stars
                    .NewGainStars;

            if (inputTemp == 0)
            {
                inputTemp = (int)(Items[currentChapterIndex].Levels[currentLevelIndex].rewardExtraPercent / 100f *
                                  rewardDoneCountTemp);
            }


            return (int)(inputTemp * ABtestRewardFactor);
        }

        /// <summary>
        /// Credits coins with mission analytics, then clears NewGainStars so a second call pays
        /// only the fallback, and counts a finished round; the round count is stored only by a
        /// later Chapter.Save.
        /// </summary>
        public void Reward(bool firstTime)
        {
            int newRewardCount = GetNewRewardCount(firstTime);
            instance.CurrencyProfile.Coin.AddValue(newRewardCount, AnalyticsManager.ResourceItems.Mission,
                GetAnalyticID());
            Items[currentChapterIndex].Levels[currentLevelIndex].Stars.NewGainStars = 0;
            Items[currentChapterIndex].Levels[currentLevelIndex].FinishedRound++;
        }

        /// <summary>
        /// Maps chapter indices 0 to 19 to mission resource ids for analytics; any other index uses
        /// the default case.
        /// </summary>
        AnalyticsManager.ResourceID GetAnalyticID()
        {
            switch (currentChapterIndex)
            {
                case 0: return AnalyticsManager.ResourceID.Mission_1;
                case 1: return AnalyticsManager.ResourceID.Mission_2;
                case 2: return AnalyticsManager.ResourceID.Mission_3;
                case 3: return AnalyticsManager.ResourceID.Mission_4;
                case 4: return AnalyticsManager.ResourceID.Mission_5;
                case 5: return AnalyticsManager.ResourceID.Mission_6;
                case 6: return AnalyticsManager.ResourceID.Mission_7;
                case 7: return AnalyticsManager.ResourceID.Mission_8;
                case 8: return AnalyticsManager.ResourceID.Mission_9;
                case 9: return AnalyticsManager.ResourceID.Mission_10;
                case 10: return AnalyticsManager.ResourceID.Mission_11;
                case 11: return AnalyticsManager.ResourceID.Mission_12;
                case 12: return AnalyticsManager.ResourceID.Mission_13;
                case 13: return AnalyticsManager.ResourceID.Mission_14;
                case 14: return AnalyticsManager.ResourceID.Mission_15;
                case 15: return AnalyticsManager.ResourceID.Mission_16;
                case 16: return AnalyticsManager.ResourceID.Mission_17;
                case 17: return AnalyticsManager.ResourceID.Mission_18;
                case 18: return AnalyticsManager.ResourceID.Mission_19;
                case 19: return AnalyticsManager.ResourceID.Mission_20;
                default: return AnalyticsManager.ResourceID.Character_1;
            }
        }

        /// <summary>
        /// Outside test mode, a chapter past 0 needs enough stars and the previous chapter's last
        /// level done; otherwise the call is ignored without any result.
        /// </summary>
        public void SelectChapter(int chapterIndex)
        {
            if (instance.settings.testMode == false && chapterIndex > 0)
            {
                if (instance.CurrencyProfile.StarsScore < Items[chapterIndex].neededStars ||
                    !Items[chapterIndex - 1].Levels[Items[chapterIndex - 1].Levels.Length - 1].Done)
                {
                    return;
                }
            }

            currentChapterIndex = chapterIndex;
        }


        /// <summary>
        /// Test mode bypasses both the level's LockLevel and the current chapter's star lock;
        /// otherwise either one blocks the change.
        /// </summary>
        public void SelectLevel(int levelIndex)
        {
            if (Items[currentChapterIndex].Levels[levelIndex].LockLevel)
            {
                if (!Instance.settings.testMode)
                {
                    return;
                }
            }


            if (ChapterStarLock())
            {
                if (!Instance.settings.testMode)
                {
                    return;
                }
            }

            currentLevelIndex = levelIndex;
        }

        public void UnloadAssets()
        {
            Items[currentChapterIndex].UnloadAssets();
        }

        /// <summary>
        /// Moves the selection to the furthest reachable chapter and its first unfinished level.
        /// The loop stops at the first chapter k whose predecessor's last level is not done or
        /// whose neededStars exceed the stars, selecting k - 1; otherwise the last chapter is
        /// chosen. Example: chapter 0 finished, chapter 1 needs 10 stars, player has 5, selects
        /// chapter 0. With a single chapter the index is left as is, and if every level there is
        /// done currentLevelIndex keeps its old value.
        /// </summary>
        public void SetLastLevel()
        {
            for (int k = 1; k < Items.Length; k++)
            {
                currentChapterIndex = k;
                if (Items[k - 1].Levels[Items[k - 1].Levels.Length - 1].Done == false ||
                    Items[k].neededStars > instance.CurrencyProfile.StarsScore)
                {
                    currentChapterIndex = k - 1;
                    break;
                }
            }

            for (int i = 0; i < Items[currentChapterIndex].Levels.Length; i++)
            {
                if (Items[currentChapterIndex].Levels[i].Done == false)
                {
                    currentLevelIndex = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the 1-based chapter_level of the first unfinished level, e.g. 2_1 when chapter 1
        /// is fully done and chapter 2 level 1 is not; with everything done it returns the last
        /// chapter and its level count.
        /// </summary>
        public string GetLastChapterLevelIndexAnalytic()
        {
            int ChapterIndex = 0;
            int LevelIndex = 0;
            bool exit = false;
            for (int i = 0; i < Items.Length; i++)
            {
                if (exit)
                {
                    break;
                }

                ChapterIndex = i + 1;
                for (int j = 0; j < Items[i].Levels.Length; j++)
                {
                    LevelIndex = j + 1;
                    if (Items[i].Levels[j].Done == false)
                    {
                        exit = true;
                        break;
                    }
                }
            }

            return ChapterIndex.ToString() + "_" + LevelIndex.ToString();
        }


        /// <summary>
        /// True when GetIndex equals the number of done levels in the current chapter; with levels
        /// completed in order that is the next level to play, so two done levels make index 2
        /// active.
        /// </summary>
        public bool ActiveThisLevel(int GetIndex)
        {
            int doneCount = 0;
            for (int n = 0; n < Items[currentChapterIndex].Levels.Length; n++)
            {
                if (Items[currentChapterIndex].Levels[n].Done)
                {
                    doneCount++;
                }
            }

            if (doneCount - GetIndex == 0)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Allocates the record arrays that Load fills; this is one reason every Init runs before
        /// any Load.
        /// </summary>
        public void Init()
        {
            WaveRecords = new int[Items.Length];
            ZombieRecords = new int[Items.Length];
        }

        /// <summary>
        /// Writes only the current level: its done flags packed as decimal digits, with target i
        /// adding 10^i, plus its round count. Example: done, not done, done gives 1 + 0 + 100 =
        /// 101. Other levels' in-memory changes are not written here.
        /// </summary>
        public void Save()
        {
            int starsValue = 0;
            string key = Items[currentChapterIndex].Levels[currentLevelIndex].KeyStar;
            for (int i = 0; i < Items[currentChapterIndex].Levels[currentLevelIndex].Stars.targets.Length; i++)
            {
                bool result = Items[currentChapterIndex].Levels[currentLevelIndex].Stars.targets[i].done;
                starsValue += (int)Mathf.Pow(10, i) * (result ? 1 : 0);
                PlayerPrefs.SetInt(Items[currentChapterIndex].Levels[currentLevelIndex].KeyFinishedRound,
                    Items[currentChapterIndex].Levels[currentLevelIndex].FinishedRound);
            }

            PlayerPrefs.SetInt(key, starsValue);
        }

        /// <summary>
        /// Keeps the larger of the new and stored record and writes it under KEYWave plus the
        /// chapter index, so 7 against a stored 9 stays 9.
        /// </summary>
        public void SaveWave(int record)
        {
            PlayerPrefs.SetInt(KEYWave + currentChapterIndex, WaveRecords[currentChapterIndex] = Mathf.Max(record, WaveRecords[currentChapterIndex]));
        }

        public void SaveZomvieWave(int record)
        {
            PlayerPrefs.SetInt(KEYZombie + currentChapterIndex, ZombieRecords[currentChapterIndex] = Mathf.Max(record, ZombieRecords[currentChapterIndex]));
        }

        /// <summary>
        /// Restores stars and rounds for every level of every chapter plus the wave records, then
        /// selects the furthest reachable level through SetLastLevel.
        /// </summary>
        public void Load()
        {
            for (int i = 0; i < Items.Length; i++)
            {
                for (int j = 0; j < Items[i].Levels.Length; j++)
                {
                    Items[i].Levels[j].Stars.Load(PlayerPrefs.GetInt(Items[i].Levels[j].KeyStar, 0));
                    Items[i].Levels[j].FinishedRound =
                        PlayerPrefs.GetInt(Items[i].Levels[j].KeyFinishedRound, 0);
                }

                WaveRecords[i] = PlayerPrefs.GetInt(KEYWave + i, 0);
                ZombieRecords[i] = PlayerPrefs.GetInt(KEYZombie + i, 0);
            }

            SetLastLevel();
        }
    }

    #endregion

    #region Statistics

    /// <summary>
    /// Lifetime gameplay counters, accumulated by name and each stored under Statistics_ plus its
    /// field name.
    /// </summary>
    [Serializable]
    public class Statistics : IDBItem
    {
        public enum StatisticTypes
        {
            HandGunKill,
            MachineGunKill,
            GrenadeKill,
            DestroyedObstacles,
            MachinegunShooting,
            MachinegunCorrectShooting,
            HandgunShooting,
            HandgunCorrectShooting,
            Headshot,
            HeadshotHandGun,
            HeadshotMachineGun,
            AccuracyShooting,
            UseXGrenade,
            UseXArtillary,
            CorrectShooting
        }

        private const string StatisticsKEY = "Statistics_";
        public int HandGunKill;
        public int MachineGunKill;
        public int GrenadeKill;
        public int DestroyedObstacles;
        public int MachinegunShooting;

        public int MachinegunCorrectShooting;

        public int HandgunShooting;
        public int HandgunCorrectShooting;
        public int Headshot;
        public int HeadshotHandGun;
        public int HeadshotMachineGun;

        public int AccuracyShooting;

        public int UseXGrenade;
        public int UseXArtillary;

        /// <summary>
        /// Matches the name against field names and adds the count; an unknown name, including
        /// CorrectShooting, changes nothing.
        /// </summary>
        public void SetVariables(string StatisticsName, int StatisticsCount)
        {
            switch (StatisticsName)
            {
                case "HandGunKill":
                    HandGunKill += StatisticsCount;
                    break;
                case "MachineGunKill":
                    MachineGunKill += StatisticsCount;
                    break;
                case "GrenadeKill":
                    GrenadeKill += StatisticsCount;
                    break;
                case "DestroyedObstacles":
                    DestroyedObstacles += StatisticsCount;
                    break;
                case "MachinegunShooting":
                    MachinegunShooting += StatisticsCount;
                    break;
                case "MachinegunCorrectShooting":
                    MachinegunCorrectShooting += StatisticsCount;
                    break;
                case "HandgunShooting":
                    HandgunShooting += StatisticsCount;
                    break;
                case "HandgunCorrectShooting":
                    HandgunCorrectShooting += StatisticsCount;
                    break;
                case "Headshot":
                    Headshot += StatisticsCount;
                    break;
                case "HeadshotHandGun":
                    HeadshotHandGun += StatisticsCount;
                    break;
                case "HeadshotMachineGun":
                    HeadshotMachineGun += StatisticsCount;
                    break;
                case "AccuracyShooting":
                    AccuracyShooting += StatisticsCount;
                    break;
                case "UseXGrenade":
                    UseXGrenade += StatisticsCount;
                    break;
                case "UseXArtillary":
                    UseXArtillary += StatisticsCount;
                    break;
            }
        }

        /// <summary>
        /// Integer shots per kill over both weapon types, 0 with no kills. Example: 30 shots and 10
        /// kills give 3; 25 shots and 10 kills give 2 after truncation.
        /// </summary>
        private int CalcAccuracyShooting =>
            HandGunKill + MachineGunKill == 0
                ? 0
                : (MachinegunShooting + HandgunShooting) / (HandGunKill + MachineGunKill);

        public void Init()
        {
        }


        public void Save()
        {
            PlayerPrefs.SetInt(StatisticsKEY + "HandGunKill", HandGunKill);
            PlayerPrefs.SetInt(StatisticsKEY + "MachineGunKill", MachineGunKill);
            PlayerPrefs.SetInt(StatisticsKEY + "GrenadeKill", GrenadeKill);
            PlayerPrefs.SetInt(StatisticsKEY + "DestroyedObstacles", DestroyedObstacles);
            PlayerPrefs.SetInt(StatisticsKEY + "MachinegunShooting", MachinegunShooting);
            PlayerPrefs.SetInt(StatisticsKEY + "MachinegunCorrectShooting", MachinegunCorrectShooting);
            PlayerPrefs.SetInt(StatisticsKEY + "HandgunShooting", HandgunShooting);
            PlayerPrefs.SetInt(StatisticsKEY + "HandgunCorrectShooting", HandgunCorrectShooting);
            PlayerPrefs.SetInt(StatisticsKEY + "Headshot", Headshot);
            PlayerPrefs.SetInt(StatisticsKEY + "HeadshotHandGun", HeadshotHandGun);
            PlayerPrefs.SetInt(StatisticsKEY + "HeadshotMachineGun", HeadshotMachineGun);
            PlayerPrefs.SetInt(StatisticsKEY + "AccuracyShooting", AccuracyShooting);
            PlayerPrefs.SetInt(StatisticsKEY + "UseXGrenade", UseXGrenade);
            PlayerPrefs.SetInt(StatisticsKEY + "UseXArtillary", UseXArtillary);
        }

        public void Load()
        {
            HandGunKill = PlayerPrefs.GetInt(StatisticsKEY + "HandGunKill", 0);
            MachineGunKill = PlayerPrefs.GetInt(StatisticsKEY + "MachineGunKill", 0);
            GrenadeKill = PlayerPrefs.GetInt(StatisticsKEY + "GrenadeKill", 0);
            DestroyedObstacles = PlayerPrefs.GetInt(StatisticsKEY + "DestroyedObstacles", 0);
            MachinegunShooting = PlayerPrefs.GetInt(StatisticsKEY + "MachinegunShooting", 0);
            MachinegunCorrectShooting = PlayerPrefs.GetInt(StatisticsKEY + "MachinegunCorrectShooting", 0);
            HandgunShooting = PlayerPrefs.GetInt(StatisticsKEY + "HandgunShooting", 0);
            HandgunCorrectShooting = PlayerPrefs.GetInt(StatisticsKEY + "HandgunCorrectShooting", 0);
            Headshot = PlayerPrefs.GetInt(StatisticsKEY + "Headshot", 0);
            HeadshotHandGun = PlayerPrefs.GetInt(StatisticsKEY + "HeadshotHandGun", 0);
            HeadshotMachineGun = PlayerPrefs.GetInt(StatisticsKEY + "HeadshotMachineGun", 0);
            AccuracyShooting = PlayerPrefs.GetInt(StatisticsKEY + "AccuracyShooting", 0);
            UseXGrenade = PlayerPrefs.GetInt(StatisticsKEY + "UseXGrenade", 0);
            UseXArtillary = PlayerPrefs.GetInt(StatisticsKEY + "UseXArtillary", 0);
        }


        /// <summary>
        /// AccuracyShooting returns the computed ratio rather than the stored field, and
        /// CorrectShooting sums both correct-shot counters.
        /// </summary>
        public float GetRecord(StatisticTypes value)
        {
            switch (value)
            {
                case StatisticTypes.GrenadeKill:
                    return GrenadeKill;
                case StatisticTypes.Headshot:
                    return Headshot;
                case StatisticTypes.HandGunKill:
                    return HandGunKill;
                case StatisticTypes.MachineGunKill:
                    return MachineGunKill;
                case StatisticTypes.UseXArtillary:
                    return UseXArtillary;
                case StatisticTypes.UseXGrenade:
                    return UseXGrenade;
                case StatisticTypes.AccuracyShooting:
                    return CalcAccuracyShooting;
                case StatisticTypes.DestroyedObstacles:
                    return DestroyedObstacles;
                case StatisticTypes.HandgunCorrectShooting:
                    return HandgunCorrectShooting;
                case StatisticTypes.HandgunShooting:
                    return HandgunShooting;
                case StatisticTypes.HeadshotHandGun:
                    return HeadshotHandGun;
                case StatisticTypes.HeadshotMachineGun:
                    return HeadshotMachineGun;
                case StatisticTypes.MachinegunCorrectShooting:
                    return MachinegunCorrectShooting;
                case StatisticTypes.MachinegunShooting:
                    return MachinegunShooting;
                case StatisticTypes.CorrectShooting:
                    return MachinegunCorrectShooting + HandgunCorrectShooting;
                default: return 0;
            }
        }
    }

    #endregion

    /// <summary>
    /// Assigns a new user to one A/B group once and keeps it in PlayerPrefs.
    /// </summary>
    [Serializable]
    public class ABtesting : IDBItem
    {
        private string ABtestType;
        private string ABtestKey = "AutoAiming_Full";

        public void Init()
        {
            if (DatabaseManager.Instance.newUser)
            {
                // Random.value lies in 0..1: above 0.99 gives Control, above 0.5 gives A, else B,
                // so about 1, 49 and 50 percent.
                var value = UnityEngine.Random.value;
                ABtestType = value > 0.99f ? "Control" : value > 0.5 ? "A" : "B";
                Save();
                Debug.Log("ABtest: ...........  " + ABtestType);
            }
        }

        /// <summary>
        /// Loads lazily if the group is still empty, then maps the stored group to its label; an
        /// unknown or missing group gives an empty string.
        /// </summary>
        public string GetABtestingType()
        {
            if (String.IsNullOrEmpty(ABtestType))
            {
                Load();
            }

            switch (ABtestType)
            {
                case "Control":
                    return "Control";
                case "A":
                    return "AutoSnap_Shootig";
                case "B":
                    return "AutoSnap_OutCover";
            }

            return "";
        }

        /// <summary>
        /// Compares the raw stored group (Control, A or B), not the label from GetABtestingType,
        /// and does not load first.
        /// </summary>
        public bool CheckType(string checking)
        {
            return String.Equals(ABtestType, checking);
        }

        /// <summary>
        /// Forgets the group in memory and storage and clears GameAnalytics custom dimension 02.
        /// </summary>
        public void ClearEntryCustomDimension()
        {
            PlayerPrefs.DeleteKey(ABtestKey);
            ABtestType = "";
            GameAnalytics.SetCustomDimension02(null);
        }

        /// <summary>
        /// Skips an empty group so a cleared value is not written back.
        /// </summary>
        public void Save()
        {
            if (!String.IsNullOrEmpty(ABtestType))
            {
                PlayerPrefs.SetString(ABtestKey, ABtestType);
            }
        }

        public void Load()
        {
            if (PlayerPrefs.HasKey(ABtestKey))
            {
                ABtestType = PlayerPrefs.GetString(ABtestKey);
            }
        }
    }
}
