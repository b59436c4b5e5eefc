using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Menu_Map : MonoBehaviourUI {
	public static Menu_Map m_instance;
	private int CrrentChapter;
	public Transform MapBackgroundRoot;
	public Transform MapItemsRoot;
	public GameObject MiniItemsRoot;
	public Image MiniGameIconImage;
	public Image MiniGameFrameImage;
	public Color MiniGameEndlessColor;
	public Color MiniGameZombieColor;

	[SerializeField] private Color fxOverlayTeget = new Color(1, 1, 1, 0);
	public Image fxOverlay;
	public Image imageMap;
	public Text textChapterTitle;

	private float offsetBackAnim;

	[SerializeField] private Color fxOverlayColor;

	private DatabaseManager databaseManager;
	private Transform RootTrans;

	public static Menu_Map Instance {
		get { return m_instance; }
	}

	private void Awake () {
		m_instance = this;
		databaseManager = DatabaseManager.Instance;
		UIItems = new UILevelItem[10];
		for (var i = 0; i < 10; i++) {
			var NewLevelItem = Instantiate (UIItemPrefab, MapItemsRoot);
			UIItems[i] = NewLevelItem;
		}
	}

	[Space]
	public Text textLevelReward;
	public Text textLevelDescriptions;
	public LevelInfoStar[] levelInfoStar;

	// PUBLIC
	[Space]
	public UILevelItem UIItemPrefab;

	// PRIVATE
	private UILevelItem[] UIItems;

	// UI Handle
	[Space]
	[SerializeField] Button buttonGotoArmor;
	[SerializeField] Button buttonBackPage;

	[SerializeField] GameObject btnNextChapter;
	[SerializeField] GameObject btnPreviousChapter;

	[System.Serializable]
	public struct LevelInfoStar {
		public Image starIcon;
		public Text starText;
	}

	private void Start () {
		buttonGotoArmor.onClick.AddListener (UIManager.Instance.OpenPageArmory);
		buttonBackPage.onClick.AddListener (UIManager.Instance.BackToMenu);
		UIHelper.Instance.buttonArmor.SetText (buttonGotoArmor.GetComponentInChildren<Text> ());
		UIHelper.Instance.buttonBack.SetText (buttonBackPage.GetComponentInChildren<Text> ());

		UIHelper.Instance.textPrice.SetText (textLevelDescriptions);
	}

	private void Update () {
		if (!show)
			return;

		Vector3 nextFrameRot = new Vector3 (
			(Mathf.Sin (Time.time / 2 + offsetBackAnim) + Mathf.Sin (Time.time + offsetBackAnim)) * 10,
			(Mathf.Cos (Time.time + 45 + offsetBackAnim) + Mathf.Cos (Time.time / 4 + offsetBackAnim)) * 5,
			0
		);
		MapBackgroundRoot.localPosition = nextFrameRot;
		MapItemsRoot.localPosition = nextFrameRot * 0.7f;

		Vector3 nextFrameRotBack = new Vector3 (
			(Mathf.Sin (Time.time + 180 + offsetBackAnim)) * 2,
			0,
			(Mathf.Cos (Time.time + offsetBackAnim)) / 4
		);
		MapBackgroundRoot.localEulerAngles = nextFrameRotBack;

		fxOverlay.color = Color.Lerp (fxOverlayColor, fxOverlayTeget, Mathf.Abs (Mathf.Sin (Time.time / 2)));
	}

	public override void Show () {
		base.Show ();

		CrrentChapter = databaseManager.Chapters.currentChapterIndex;
		textChapterTitle.text = databaseManager.Chapters.Items[CrrentChapter].GetChapterName;
		imageMap.sprite = fxOverlay.sprite = databaseManager.Chapters.GetSpriteItem;

		DisableAllUIItems ();
		if (GameManager.instance.gameMod == GameManager.GameMod.Mission) {
			ShowbuttonsOnMap ();
		} else if (GameManager.instance.gameMod == GameManager.GameMod.EndLess) {
			ShowEndelessbuttonsOnMap ();
		} else if (GameManager.instance.gameMod == GameManager.GameMod.Zombie) {
			ShowZombibuttonsOnMap ();
		}

		NextButtonsCheck ();
	}

	public override void Hide () {
		base.Hide ();
	}

	private void ShowbuttonsOnMap () {
		var LevelItems = databaseManager.Chapters.Items[CrrentChapter].Levels;
		var itemsCount = LevelItems.Length;
		MiniItemsRoot.SetActive (false);
		var tempLimitLocker = 0;
		for (var i = 0; i < UIItems.Length; i++) {
			if (i >= itemsCount) {
				UIItems[i].gameObject.SetActive (false);
				continue;
			}

			var index = i;
			var sprite = databaseManager.Chapters.Items[CrrentChapter].Levels[i].LevelUIIcon;
			string levelName = databaseManager.Chapters.Items[CrrentChapter].Levels[i].GetLevelName;
			if (string.IsNullOrEmpty (levelName))
				levelName = (i + 1).ToString ();
			else
				levelName = (i + 1).ToString () + "\n" + levelName;

			var stars = databaseManager.Chapters.Items[CrrentChapter].Levels[i].Stars.GetStars ();
			var locked = (!databaseManager.Chapters.Items[CrrentChapter].Levels[Mathf.Clamp (i - 1, 0, 100)].Done || !databaseManager.Chapters.LastChapterDone ()) && !databaseManager.settings.testMode;
			if (i == 0 && !databaseManager.Chapters.ChapterStarLock () && databaseManager.Chapters.LastChapterDone ()) {
				locked = false;
			}

			UIItems[index].Init (() => { SelectLevel (index); }, sprite ?? imageMap.sprite, levelName, stars, locked);
			// SHOW FIRST SELECTED LEVEL
			if (DatabaseManager.Instance.Chapters.ActiveThisLevel (index)) {
				UIItems[index].Select ();

				SelectLevel (index);
			}
			if (GameManager.instance.gameMod == GameManager.GameMod.EndLess) {
				SelectLevel (index);
			}

			if (databaseManager.Chapters.Items[CrrentChapter].Levels[Mathf.Clamp (i - 1, 0, 100)].Done)
				tempLimitLocker = i;

			Vector2 uiLocation = databaseManager.Chapters.Items[CrrentChapter].Levels[i].LevelUILocation;
			var ratio = (float) Screen.height / Screen.width;
			UIItems[i].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (uiLocation.x, uiLocation.y * ratio * (16f / 9));
			UIItems[i].GetComponent<RectTransform> ().localScale = new Vector3 (1, ratio * (16f / 9), 1);
		}

		databaseManager.Chapters.SelectLevel (tempLimitLocker);
	}

	private void ShowEndelessbuttonsOnMap () {
		MiniItemsRoot.SetActive (true);

		MiniGameIconImage.sprite = databaseManager.Chapters.Items[CrrentChapter].endLess.LevelUIIcon;
		LevelStarBarUpdate (false);
		textLevelReward.text = databaseManager.Chapters.Items[CrrentChapter].endLess.reward.MoneyFormat ();
		textLevelDescriptions.text = databaseManager.Chapters.Items[CrrentChapter].endLess.GetLevelName;
		MiniGameFrameImage.color = MiniGameEndlessColor;
	}

	private void ShowZombibuttonsOnMap () {
		MiniItemsRoot.SetActive (true);

		MiniGameIconImage.sprite = databaseManager.Chapters.Items[CrrentChapter].zombie.LevelUIIcon;
		LevelStarBarUpdate (false);
		textLevelReward.text = databaseManager.Chapters.Items[CrrentChapter].zombie.reward.MoneyFormat ();
		textLevelDescriptions.text = databaseManager.Chapters.Items[CrrentChapter].zombie.GetLevelName;
		MiniGameFrameImage.color = MiniGameZombieColor;
	}

	private void DisableAllUIItems () {
		MiniItemsRoot.SetActive (false);
		for (var i = 0; i < UIItems.Length; i++) {
			UIItems[i].gameObject.SetActive (false);
		}
	}

	public void BtnNextChapter () {
		AudioManager.Instance.SFX.PlayChangeItemButtom ();
		if (CrrentChapter < databaseManager.Chapters.Items.Length - 1) {
			CrrentChapter++;
			databaseManager.Chapters.currentChapterIndex = CrrentChapter;
		}

		NextButtonsCheck ();
		databaseManager.Chapters.SelectChapter (CrrentChapter);
		textChapterTitle.text = databaseManager.Chapters.Items[CrrentChapter].GetChapterName;
		imageMap.sprite = fxOverlay.sprite = databaseManager.Chapters.GetSpriteItem;
		DisableAllUIItems ();
		if (GameManager.instance.gameMod == GameManager.GameMod.Mission) {
			ShowbuttonsOnMap ();
		} else if (GameManager.instance.gameMod == GameManager.GameMod.EndLess) {
			ShowEndelessbuttonsOnMap ();
		} else if (GameManager.instance.gameMod == GameManager.GameMod.Zombie) {
			ShowZombibuttonsOnMap ();
		}
	}

	public void BtnBackChapter () {
		AudioManager.Instance.SFX.PlayChangeItemButtom ();
		if (CrrentChapter > 0) {
			CrrentChapter--;
			databaseManager.Chapters.currentChapterIndex = CrrentChapter;
		}

		NextButtonsCheck ();
		databaseManager.Chapters.SelectChapter (CrrentChapter);
		textChapterTitle.text = databaseManager.Chapters.Items[CrrentChapter].GetChapterName;
		imageMap.sprite = fxOverlay.sprite = databaseManager.Chapters.GetSpriteItem;
		DisableAllUIItems ();

		if (GameManager.instance.gameMod == GameManager.GameMod.Mission) {
			ShowbuttonsOnMap ();
		} else if (GameManager.instance.gameMod == GameManager.GameMod.EndLess) {
			ShowEndelessbuttonsOnMap ();
		} else if (GameManager.instance.gameMod == GameManager.GameMod.Zombie) {
			ShowZombibuttonsOnMap ();
		}
	}

	private void NextButtonsCheck () {
		if (GameManager.instance.gameMod == GameManager.GameMod.Mission) {
			btnNextChapter.SetActive (CrrentChapter < databaseManager.Chapters.Items.Length - 1);
			btnPreviousChapter.SetActive (CrrentChapter > 0);
		} else if (GameManager.instance.gameMod == GameManager.GameMod.Zombie) {
			if (CrrentChapter < databaseManager.Chapters.Items.Length - 1 && databaseManager.Chapters.Items[CrrentChapter + 1].CheckZombieExist ()) {
				btnNextChapter.SetActive (true);
			} else {
				btnNextChapter.SetActive (false);
			}

			if (CrrentChapter > 0 && databaseManager.Chapters.Items[CrrentChapter - 1].CheckZombieExist ()) {
				btnPreviousChapter.SetActive (true);
			} else {
				btnPreviousChapter.SetActive (false);
			}
		}
		if (GameManager.instance.gameMod == GameManager.GameMod.EndLess) {
			if (CrrentChapter < databaseManager.Chapters.Items.Length - 1 && databaseManager.Chapters.Items[CrrentChapter + 1].CheckEndlessExist ()) {
				btnNextChapter.SetActive (true);
			} else {
				btnNextChapter.SetActive (false);
			}

			if (CrrentChapter > 0 && databaseManager.Chapters.Items[CrrentChapter - 1].CheckEndlessExist ()) {
				btnPreviousChapter.SetActive (true);
			} else {
				btnPreviousChapter.SetActive (false);
			}
		}

		buttonGotoArmor.gameObject.SetActive (!databaseManager.Chapters.ChapterStarLock ());
		buttonGotoArmor.gameObject.SetActive (!databaseManager.Chapters.ChapterStarLock () && databaseManager.Chapters.LastChapterDone ());
		// MapBackground
		offsetBackAnim = Random.RandomRange (0, 360);

		StopAllCoroutines ();
		StartCoroutine (UILevelItemsDelayAnimate ());
	}

	public void SelectLevel (int Index) {
		if (databaseManager.Chapters.ChapterStarLock ()) {
			UIHelper.Instance.ShowPopNeedMoreStar (databaseManager.Chapters.ChapterNeededStar);
			return;
		}

		if (UIItems[Index].internalLock && !databaseManager.settings.testMode) {
			UIHelper.Instance.ShowPopUpLastLevelNotDone ();
			return;

		}

		AudioManager.Instance.SFX.PlaySelectItemButtom ();

		foreach (var item in UIItems)
			item.UnSelect ();
		UIItems[Index].Select ();
		databaseManager.Chapters.SelectLevel (Index);
		textLevelReward.text = databaseManager.Chapters.GetRemainReward ().MoneyFormat ();
		textLevelDescriptions.text = databaseManager.Chapters.Items[CrrentChapter].Levels[Index].GetLevelName;

		LevelStarBarUpdate (GameManager.instance.gameMod == GameManager.GameMod.Mission);

	}

	private void LevelStarBarUpdate (bool LevelMode = true) {
		if (LevelMode) {
			var Stars = databaseManager.Chapters.Items[CrrentChapter].Levels[databaseManager.Chapters.currentLevelIndex].Stars;
			for (var i = 0; i < 5; i++) {
				if (i < Stars.targets.Length) {
					levelInfoStar[i].starIcon.transform.parent.gameObject.SetActive (true);
					levelInfoStar[i].starText.text = Stars.targets[i].GetDescription;
					if (Stars.targets[i].done)
						levelInfoStar[i].starIcon.color = Color.yellow;
					else
						levelInfoStar[i].starIcon.color = Color.gray;

				} else {
					levelInfoStar[i].starIcon.transform.parent.gameObject.SetActive (false);

				}

			}
		} else {
			for (var i = 0; i < 5; i++) {
				levelInfoStar[i].starIcon.transform.parent.gameObject.SetActive (false);
			}
		}
	}

	IEnumerator UILevelItemsDelayAnimate () {
		if (GameManager.instance.gameMod == GameManager.GameMod.EndLess || GameManager.instance.gameMod == GameManager.GameMod.Zombie) {
			yield break;
		}

		yield return null;
		var counter = 0;
		while (counter < UIItems.Length && counter < databaseManager.Chapters.Items[CrrentChapter].Levels.Length) {
			UIItems[counter].gameObject.SetActive (true);
			counter++;
			yield return new WaitForSecondsRealtime (0.05f);
		}
	}
}
public class Menu_Perk : MonoBehaviourUI {
	public static Menu_Perk m_instance;

	public Image[] ImagePerkActive;

	// PUBLIC
	public UIPerkItem UIPerkPrefabItem;
	public Transform perkItemsRoot;
	private UIPerkItem[] UIPerkItems;

	public Color DeactiveColor;
	public Color ActiveColor;

	// UI Handle
	[Space]
	[SerializeField] Button buttonBackPage;
	[SerializeField] Text activePerkText;

	int BuyIndex;
	int PerkPrice;

	private DatabaseManager databaseManager;

	public static Menu_Perk Instance {
		get { return m_instance; }
	}

	public Sprite EmptyPerkImage {
		get {
			return databaseManager.perk.NonePerkSprite;
		}
	}

	// Use this for initialization
	private void Awake () {
		m_instance = this;
	}

	void Start () {
		databaseManager = DatabaseManager.Instance;
		UIPerkItems = new UIPerkItem[databaseManager.perk.item.Length];

		for (var i = 0; i < UIPerkItems.Length; i++) {
			UIPerkItems[i] = Instantiate<UIPerkItem> (UIPerkPrefabItem, perkItemsRoot);
			UIPerkItems[i].gameObject.SetActive (true);
			UIPerkItems[i].Init (i);
		}

		UIHelper.Instance.buttonBack.SetText (buttonBackPage.GetComponentInChildren<Text> ());
		UIHelper.Instance.textActivePerk.SetText (activePerkText);

		buttonBackPage.onClick.AddListener (UIManager.Instance.OpenPageArmory);
	}

	public override void Show () {
		base.Show ();

		SetUIPerkItems ();
		ShowSortActivePerks (true);

		AnalyticsManager.Instance.EventOpeningPage ("Perk");

		if (databaseManager.perk.item[(int) Perk.Vest1].Lock) {
			TutorialManager.Instance.CheckTutorialSenario ("Menu_Perk_1");
		} else if (databaseManager.perk.item[(int) Perk.Vest1].GetPrice < databaseManager.CurrencyProfile.Coin.Value) {
			TutorialManager.Instance.CheckTutorialSenario ("Menu_Perk_2");
		}

		if (!databaseManager.perk.item[(int) Perk.Magazine].Lock && databaseManager.perk.item[(int) Perk.Magazine].GetPrice < databaseManager.CurrencyProfile.Coin.Value) {
			TutorialManager.Instance.CheckTutorialSenario ("Menu_Perk_3");
		}

		if (!databaseManager.perk.item[(int) Perk.ZoomScope2].Lock && databaseManager.perk.item[(int) Perk.ZoomScope2].GetPrice < databaseManager.CurrencyProfile.Coin.Value) {
			TutorialManager.Instance.CheckTutorialSenario ("Menu_Perk_4");
		}
	}

	public void BtnSelectPerk (int Index) {
		for (var i = 0; i < databaseManager.perk.perkActives.Length; i++) {
			if (databaseManager.perk.perkActives[i] != null) {
				if (databaseManager.perk.perkActives[i] == databaseManager.perk.item[Index]) {
					BtnEmptyActivePerk (i);
					return;
				}
			}
		}

		if (databaseManager.perk.item[Index].Lock && !databaseManager.perk.item[Index].bought) {
			AudioManager.Instance.SFX.PlayLockItem ();
			UIHelper.Instance.ShowPopNeedMoreStar (databaseManager.perk.item[Index].UnlockStar);
			return;
		}

		if (!databaseManager.perk.item[Index].bought) {
			// Need To BUY
			BuyIndex = Index;
			PerkPrice = databaseManager.perk.item[Index].GetPrice;

			if (PerkPrice > databaseManager.CurrencyProfile.Coin.Value) {
				UIHelper.Instance.ShowPopUpNoMony ();
			} else {
				UIHelper.Instance.ShowPopUpAcceptBuyPerk (PerkPrice.ToString ());
			}
			return;
		}

		databaseManager.perk.ActiveItem (Index);
		SetUIPerkItems ();
		ShowSortActivePerks ();
		AudioManager.Instance.SFX.PlaySelectPerkButtom ();
	}

	public void AcceptBuy () {
		if (databaseManager.perk.item[BuyIndex].GetPrice > databaseManager.CurrencyProfile.Coin.Value) {
			UIHelper.Instance.ShowPopUpNoMony ();
			return;
		}

		databaseManager.perk.boughtItem (BuyIndex);
		BtnSelectPerk (BuyIndex);

		databaseManager.CurrencyProfile.Coin.AddValue (-PerkPrice, AnalyticsManager.ResourceItems.Perk, GetAnalyticID ());
		SetUIPerkItems ();
	}

	AnalyticsManager.ResourceID GetAnalyticID () {
		switch ((Perk) BuyIndex) {
			case Perk.Vest1:
				return AnalyticsManager.ResourceID.Vest1;
			case Perk.Vest2:
				return AnalyticsManager.ResourceID.Vest2;
			case Perk.Vest3:
				return AnalyticsManager.ResourceID.Vest3;
			case Perk.Magazine:
				return AnalyticsManager.ResourceID.Magazine;
			case Perk.ZoomScope1:
				return AnalyticsManager.ResourceID.ZoomScope1;
			case Perk.ZoomScope2:
				return AnalyticsManager.ResourceID.ZoomScope2;
			case Perk.ZoomScope3:
				return AnalyticsManager.ResourceID.ZoomScope3;
			default:
				return AnalyticsManager.ResourceID.test;
		}
	}

	public void BtnEmptyActivePerk (int Index) {
		if (databaseManager.perk.perkActives[Index] != null) {
			ImagePerkActive[Index].sprite = EmptyPerkImage;
			databaseManager.perk.DeactiveItem (Index);
			SetUIPerkItems ();
			ShowSortActivePerks ();
			AudioManager.Instance.SFX.PlayRemovePerkButtom ();
		}
	}

	private void SetUIPerkItems () {
		for (var i = 0; i < UIPerkItems.Length; i++) {
			UIPerkItems[i].SetParametrs ();
		}
	}

	private void ShowSortActivePerks (bool forceSort = false) {
		if (forceSort)
			databaseManager.perk.SortActivePerkItems ();

		for (var i = 0; i < ImagePerkActive.Length; i++) {
			if (databaseManager.perk.perkActives[i] != null && !string.IsNullOrEmpty (databaseManager.perk.perkActives[i].GetName)) {
				ImagePerkActive[i].sprite = databaseManager.perk.perkActives[i].sprite;
			} else
				ImagePerkActive[i].sprite = EmptyPerkImage;
		}
	}

}
public class Menu_PowerUp : MonoBehaviourUI {
	public static Menu_PowerUp m_instance;

	public static Menu_PowerUp Instance {
		get { return m_instance; }
	}

	// PUBLIC
	public UIPowerUpItem UIPerkPrefabItem;
	public Transform PowerItemsRoot;

	[SerializeField] Button btnGoToShop;
	[SerializeField] Button buttonBackPage;
	[SerializeField] Button buttonBackMenuPage;
	[SerializeField] UIPowerUpItem[] UiPowerUpItem;

	// Use this for initialization

	private void Awake () {
		m_instance = this;

	}

	void Start () {
		UIHelper.Instance.titleShop.SetText (btnGoToShop.GetComponentInChildren<Text> ());
		UIHelper.Instance.buttonBack.SetText (buttonBackPage.GetComponentInChildren<Text> ());
		UIHelper.Instance.buttonBack.SetText (buttonBackMenuPage.GetComponentInChildren<Text> ());
		btnGoToShop.onClick.AddListener (GoToshop);
		buttonBackPage.onClick.AddListener (UIManager.Instance.OpenPageArmory);
		buttonBackMenuPage.onClick.AddListener (UIManager.Instance.OpenPageMainMenu);
	}

	public override void Show () {
		base.Show ();

		for (var i = 0; i < UiPowerUpItem.Length; i++) {
			UiPowerUpItem[i].Init ();
		}
		SwitchBackButton (true);

		AnalyticsManager.Instance.EventOpeningPage ("PowerUp");

		if (DatabaseManager.Instance.powerUp.GetRepasitory (DatabaseManager.PowerUp.typePowerUp.Health) > 0) {
			TutorialManager.Instance.CheckTutorialSenario ("Menu_Poweup_1");
		}

		if (DatabaseManager.Instance.powerUp.GetRepasitory (DatabaseManager.PowerUp.typePowerUp.Health) > 0) {
			TutorialManager.Instance.CheckTutorialSenario ("Menu_Poweup_2");
		}

		if (DatabaseManager.Instance.CurrencyProfile.StarsScore > 15 &&
			DatabaseManager.Instance.powerUp.GetRepasitory (DatabaseManager.PowerUp.typePowerUp.Health) == 0 &&
			DatabaseManager.Instance.powerUp.GetRepasitory (DatabaseManager.PowerUp.typePowerUp.Grenade) == 0 &&
			DatabaseManager.Instance.powerUp.GetRepasitory (DatabaseManager.PowerUp.typePowerUp.Artillary) == 0) {
			TutorialManager.Instance.CheckTutorialSenario ("Menu_Poweup_3");
		}
	}

	void GoToshop () {
		UIManager.Instance.OpenShopPage ((int) Menu_Shop.ShopType.PowerUp);
	}

	public void SwitchBackButton (bool backToArmor) {
		buttonBackPage.gameObject.SetActive (backToArmor);
		buttonBackMenuPage.gameObject.SetActive (!backToArmor);
	}
}
public class Menu_Profile : MonoBehaviourUI {
	public static Menu_Profile m_instance;

	public static Menu_Profile Instance {
		get { return m_instance; }
	}

	// UI
	[SerializeField] Text txtUserName;
	[SerializeField] InputField InputUsername;
	[SerializeField] InputField InputPassword;
	[SerializeField] Button buttonBackPage;
	[SerializeField] Button Accept;

	private DatabaseManager databaseManager;

	// Use this for initialization
	private void Awake () {
		m_instance = this;
	}

	void Start () {
		databaseManager = DatabaseManager.Instance;
		UIHelper.Instance.buttonBack.SetText (buttonBackPage.GetComponentInChildren<Text> ());
		buttonBackPage.onClick.AddListener (UIManager.Instance.BackPage);
		Accept.onClick.AddListener (BtnRegisterUsername);
		InputUsername.onEndEdit.RemoveAllListeners ();
		InputUsername.onEndEdit.AddListener (CheckPersian);
	}

	public override void Show () {
		base.Show ();

		AnalyticsManager.Instance.EventOpeningPage ("Profile");

	}

	public override void Hide () {
		base.Hide ();
	}

	private void ShowUserInfo () {
		Menu_Header.Instance.ShowUserInfo ();
	}

	void CheckPersian (string str) {
		InputUsername.text = PersianTextFixHelper.GetPersian (str, 5, true);
	}

	public void BtnRegisterUsername () {

		var userName = InputUsername.text;
		var password = InputPassword.text;
		if (userName.Length > 16)
			userName = userName.Remove (16, userName.Length - 16);

		if (userName.Length >= 3) {
			databaseManager.Profile.SaveProfile (userName, password);
			databaseManager.Profile.SaveInstalledDayTime ();
			ShowUserInfo ();
			Hide ();
			buttonBackPage.gameObject.SetActive (true);
			UIManager.Instance.OpenPageMainMenu ();
		}

	}
}
