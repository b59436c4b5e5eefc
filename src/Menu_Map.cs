/*
 * Runs the chapter map page. Awake builds a fixed pool of level buttons. Show and the two
 * chapter-paging buttons then rebuild the map in the same way: hide everything, fill it for the
 * current game mode, then call NextButtonsCheck. NextButtonsCheck sets the arrow and armory
 * buttons and starts a coroutine that reveals level buttons one by one. In Mission mode the map
 * holds up to ten level buttons; in Endless or Zombie mode it holds a single mini-game panel.
 * CrrentChapter is the page's copy of the database's currentChapterIndex, and paging writes it
 * back. Update sways the background for as long as the page is shown.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Menu_Map : MonoBehaviourUI {
	public static Menu_Map m_instance;
	/// <summary>
	/// Chapter on screen. Show reads it from currentChapterIndex, and the paging buttons keep both
	/// values equal.
	/// </summary>
	private int CrrentChapter;
	public Transform MapBackgroundRoot;
	public Transform MapItemsRoot;
	public GameObject MiniItemsRoot;
	public Image MiniGameIconImage;
	public Image MiniGameFrameImage;
	public Color MiniGameEndlessColor;
	public Color MiniGameZombieColor;

	/// <summary>
	/// Transparent end of the overlay pulse in Update.
	/// </summary>
	[SerializeField] private Color fxOverlayTeget = new Color(1, 1, 1, 0);
	public Image fxOverlay;
	public Image imageMap;
	public Text textChapterTitle;

	/// <summary>
	/// Phase offset for the background sway. NextButtonsCheck sets it to a random value from 0 to
	/// 360.
	/// </summary>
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
		// The pool is created here, so it exists before Show runs. It holds ten buttons, so only
		// the first ten levels of a chapter can ever appear. The buttons are parented to
		// MapItemsRoot, so they move with it in Update.
		UIItems = new UILevelItem[10];
		for (var i = 0; i < 10; i++) {
			UIItems[i] = Instantiate (UIItemPrefab, MapItemsRoot);
		}
	}

	[Space]
	public Text textLevelReward;
	public Text textLevelDescriptions;
	/// <summary>
	/// LevelStarBarUpdate indexes entries 0 to 4, so this needs at least five elements.
	/// </summary>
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
		// When show is false, no animation runs.
		if (!show)
			return;

		// Adding two waves of different speeds gives an irregular drift: x stays within ±20 units
		// and y within ±10.
		Vector3 nextFramePosition = new Vector3 (
			(Mathf.Sin (Time.time / 2 + offsetBackAnim) + Mathf.Sin (Time.time + offsetBackAnim)) * 10,
			(Mathf.Cos (Time.time + 45 + offsetBackAnim) + Mathf.Cos (Time.time / 4 + offsetBackAnim)) * 5,
			0
		);
		MapBackgroundRoot.localPosition = nextFramePosition;
		// Items move at 0.7 of the background offset, so they shift slightly against the map.
		MapItemsRoot.localPosition = nextFramePosition * 0.7f;

		// The background tilt stays within ±2 degrees on x and ±0.25 degrees on z.
		Vector3 nextFrameRotBack = new Vector3 (
			(Mathf.Sin (Time.time + 180 + offsetBackAnim)) * 2,
			0,
			(Mathf.Cos (Time.time + offsetBackAnim)) / 4
		);
		MapBackgroundRoot.localEulerAngles = nextFrameRotBack;

		// The pulse runs from fxOverlayColor to transparent and back. Because |sin(t/2)| repeats
		// every 2π, one cycle takes about 6.3 seconds.
		fxOverlay.color = Color.Lerp (fxOverlayColor, fxOverlayTeget, Mathf.Abs (Mathf.Sin (Time.time / 2)));
	}

	public override void Show () {
		base.Show ();

		CrrentChapter = databaseManager.Chapters.currentChapterIndex;
		textChapterTitle.text = databaseManager.Chapters.Items[CrrentChapter].GetChapterName;
		// The chained assignment gives the map and the overlay the same sprite.
		imageMap.sprite = fxOverlay.sprite = databaseManager.Chapters.GetSpriteItem;

		// Hiding everything first means a switch of mode leaves no stale buttons. The reveal
		// coroutine later reactivates Mission buttons.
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
		var itemsCount = databaseManager.Chapters.Items[CrrentChapter].Levels.Length;
		MiniItemsRoot.SetActive (false);
		var lastUnlockedLevel = 0;
		for (var i = 0; i < UIItems.Length; i++) {
			if (i >= itemsCount) {
				UIItems[i].gameObject.SetActive (false);
				continue;
			}

			// A C# for loop shares one variable across all closures. This copy makes each click
			// lambda keep its own level number.
			var index = i;
			var sprite = databaseManager.Chapters.Items[CrrentChapter].Levels[i].LevelUIIcon;
			string levelName = databaseManager.Chapters.Items[CrrentChapter].Levels[i].GetLevelName;
			// Labels are "3" for an unnamed third level, or "3\nName" when the level has a name.
			if (string.IsNullOrEmpty (levelName))
				levelName = (i + 1).ToString ();
			else
				levelName = (i + 1).ToString () + "\n" + levelName;

			var stars = databaseManager.Chapters.Items[CrrentChapter].Levels[i].Stars.GetStars ();
			// A level is locked when the level before it is not done, or when the previous chapter
			// is not done, unless testMode is on. The clamp makes i = 0 check Levels[0] itself.
			// For example, i = 2 checks Levels[1].Done.
			var locked = (!databaseManager.Chapters.Items[CrrentChapter].Levels[Mathf.Clamp (i - 1, 0, 100)].Done || !databaseManager.Chapters.LastChapterDone ()) && !databaseManager.settings.testMode;
			// The first level opens when the chapter has no star lock and the previous chapter is
			// done.
			if (i == 0 && !databaseManager.Chapters.ChapterStarLock () && databaseManager.Chapters.LastChapterDone ()) {
				locked = false;
			}

			// A level with no icon falls back to the map sprite.
			UIItems[index].Init (() => { SelectLevel (index); }, sprite ?? imageMap.sprite, levelName, stars, locked);
			// SHOW FIRST SELECTED LEVEL
			if (DatabaseManager.Instance.Chapters.ActiveThisLevel (index)) {
				UIItems[index].Select ();

				SelectLevel (index);
			}
			if (GameManager.instance.gameMod == GameManager.GameMod.EndLess) {
				SelectLevel (index);
			}

			// This tracks the highest level whose predecessor is done. If levels 0 and 1 are done,
			// i = 0, 1 and 2 qualify, and the result is 2.
			if (databaseManager.Chapters.Items[CrrentChapter].Levels[Mathf.Clamp (i - 1, 0, 100)].Done)
				lastUnlockedLevel = i;

			Vector2 uiLocation = databaseManager.Chapters.Items[CrrentChapter].Levels[i].LevelUILocation;
			// Layout is authored for 16:9. At 1920x1080 the factor is 1. At 2400x1080 it is 0.45 ×
			// 16/9 = 0.8, which compresses y positions and vertical scale.
			var ratio = (float) Screen.height / Screen.width;
			UIItems[i].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (uiLocation.x, uiLocation.y * ratio * (16f / 9));
			UIItems[i].GetComponent<RectTransform> ().localScale = new Vector3 (1, ratio * (16f / 9), 1);
		}

		// After any SelectLevel calls in the loop, the database's selected level ends up as
		// lastUnlockedLevel.
		databaseManager.Chapters.SelectLevel (lastUnlockedLevel);
	}

	private void ShowEndelessbuttonsOnMap () {
		// The mini panel replaces level buttons and the star bar stays hidden.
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

	/// <summary>
	/// This also hides the mini-game panel, so Show and paging start from an empty map.
	/// </summary>
	private void DisableAllUIItems () {
		MiniItemsRoot.SetActive (false);
		for (var i = 0; i < UIItems.Length; i++) {
			UIItems[i].gameObject.SetActive (false);
		}
	}

	public void BtnNextChapter () {
		AudioManager.Instance.SFX.PlayChangeItemButtom ();
		// Paging stops at the last chapter. The sound still plays and the map still rebuilds.
		if (CrrentChapter < databaseManager.Chapters.Items.Length - 1) {
			CrrentChapter++;
			databaseManager.Chapters.currentChapterIndex = CrrentChapter;
		}

		// This call runs before the map is rebuilt, and DisableAllUIItems then hides the items.
		// The reveal still works because the coroutine waits one frame before activating any
		// button.
		NextButtonsCheck ();
		// SelectChapter is called before GetSpriteItem is read.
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
		// Paging stops at chapter 0.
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

	/// <summary>
	/// In Mission mode an arrow shows whenever a neighbour chapter exists. In Zombie or Endless
	/// mode it shows only if that neighbour has the mode. For example, in Zombie mode at chapter 1
	/// of 3, the next arrow is hidden if chapter 2 has no zombie level.
	/// </summary>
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
		// This call overrides the one above, so the armory button needs both no star lock and the
		// previous chapter done.
		buttonGotoArmor.gameObject.SetActive (!databaseManager.Chapters.ChapterStarLock () && databaseManager.Chapters.LastChapterDone ());
		// MapBackground
		offsetBackAnim = Random.RandomRange (0, 360);

		// Stopping first keeps rapid paging from running two reveals at once.
		StopAllCoroutines ();
		StartCoroutine (UILevelItemsDelayAnimate ());
	}

	/// <summary>
	/// Any star lock on the chapter, or the button's own lock outside testMode, shows a popup and
	/// stops here. Otherwise the clicked button is highlighted alone, and the level is stored,
	/// priced and described.
	/// </summary>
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

		// Star targets are shown only in Mission mode.
		LevelStarBarUpdate (GameManager.instance.gameMod == GameManager.GameMod.Mission);

	}

	private void LevelStarBarUpdate (bool LevelMode = true) {
		if (LevelMode) {
			// This reads currentLevelIndex, so it must run after the database's SelectLevel.
			var Stars = databaseManager.Chapters.Items[CrrentChapter].Levels[databaseManager.Chapters.currentLevelIndex].Stars;
			// There are five rows. Targets past the fifth are not shown, and rows past the last
			// target are hidden. Done targets are yellow; the rest are gray.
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

	/// <summary>
	/// Endless and Zombie modes reveal nothing here. Otherwise, after one frame, each button
	/// appears 0.05 s apart, so ten levels take about half a second. Realtime waits keep the reveal
	/// going even when the time scale is zero.
	/// </summary>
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
