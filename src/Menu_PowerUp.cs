using UnityEngine;
using UnityEngine.UI;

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
