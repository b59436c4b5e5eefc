using UnityEngine;
using UnityEngine.UI;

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
