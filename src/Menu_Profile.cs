using UnityEngine;
using UnityEngine.UI;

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
