/*
 * Drives the settings page: sliders write music, effects and sensitivity values into
 * DatabaseManager's settings object, three buttons pick a graphics quality level, and a test
 * button flips the camera's auto-target mode. Start wires the listeners and caches the database
 * and button images. Each Show then reloads the stored values into the controls through
 * LoadSetting. Volume changes reach the audio mixer at once but are saved only on larger steps,
 * while quality changes are saved and applied to Unity's QualitySettings and the camera effects
 * immediately. Leaving through the back button saves the settings.
 */
using UnityEngine.UI;
using UnityEngine;
using System;

public class Menu_Setting : MonoBehaviourUI
{
    /// <summary>
    /// Set in Awake, so the last settings page to wake is the one Instance returns.
    /// </summary>
    public static Menu_Setting m_instanse;

    [SerializeField]
    private Color qualityActiveColor = Color.green;
    [SerializeField]
    private Color qualityDeativeColor = Color.gray;

    DatabaseManager databaseManager;
    /// <summary>
    /// Index 0 is low, 1 normal and 2 high, matching the quality index used by SetQuality; filled
    /// in Start.
    /// </summary>
    Image[] qualityButtonsImage = new Image[3];

    [SerializeField]
    Slider sliderMusic;

    [SerializeField]
    Slider sliderSfx;

    [SerializeField]
    Slider sliderSensitivity;

    [SerializeField]
    Button btnQualityLow;

    [SerializeField]
    Button btnQualityNormal;

    [SerializeField]
    Button btnQualityHigh;

    [SerializeField]
    Button buttonBackPage;

    [SerializeField]
    Button testAutoSnap;

    #region UI

    [Separator("Texts Language")]
    [SerializeField] Text textQualitySetting;
    [SerializeField] Text textQualityLow;
    [SerializeField] Text textQualityMedium;
    [SerializeField] Text textQualityHigh;
    [SerializeField] Text textAudioSetting;
    [SerializeField] Text textAudioMusic;
    [SerializeField] Text textAudioSFX;

    [SerializeField] Text textSensitivitySetting;
    [SerializeField] Text textSensitivityTitle;

    #endregion

    public static Menu_Setting Instance { get { return m_instanse; } }

    /// <summary>
    /// Last saved volumes, compared against new slider values to decide whether to save; seeded
    /// from the stored settings in Start.
    /// </summary>
    private float previousSFXVolume;
    private float previousMusicVolume;

    private void Awake()
    {
        m_instanse = this;
    }

    private void Start()
    {
        sliderSfx.onValueChanged.AddListener((float valu) => { SetSFXVolume(valu); });
        sliderMusic.onValueChanged.AddListener((float valu) => { SetMusicVolume(valu); });
        sliderSensitivity.onValueChanged.AddListener((float valu) => { SetSensitivity(valu); });
        testAutoSnap.onClick.AddListener(ABtestFullORShootingAuto);

        // Start must have run before the first Show, because LoadSetting and SetQuality read
        // databaseManager and qualityButtonsImage.
        databaseManager = DatabaseManager.Instance;
        previousSFXVolume = databaseManager.settings.FXSoundVolume;
        previousMusicVolume = databaseManager.settings.MusicVolume;
        qualityButtonsImage[0] = btnQualityLow.image;
        qualityButtonsImage[1] = btnQualityNormal.image;
        qualityButtonsImage[2] = btnQualityHigh.image;

        UIHelper.Instance.buttonBack.SetText(buttonBackPage.GetComponentInChildren<Text>());

        UIHelper.Instance.textQualitySetting.SetText(textQualitySetting, true);
        UIHelper.Instance.textQualityLow.SetText(textQualityLow);
        UIHelper.Instance.textQualityMedium.SetText(textQualityMedium);
        UIHelper.Instance.textQualityHigh.SetText(textQualityHigh);

        UIHelper.Instance.textAudioSetting.SetText(textAudioSetting, true);
        UIHelper.Instance.textAudioSFX.SetText(textAudioSFX);
        UIHelper.Instance.textAudioMusic.SetText(textAudioMusic);

        UIHelper.Instance.textSensitivitySetting.SetText(textSensitivitySetting, true);
        UIHelper.Instance.textSensitivityTitle.SetText(textSensitivityTitle);

        // Listeners run in the order added, so the page goes back first and the settings are saved
        // after.
        buttonBackPage.onClick.AddListener(UIManager.Instance.BackPage);

        buttonBackPage.onClick.AddListener(() =>
        {
            databaseManager.settings.Save();
        });
    }

    public override void Show()
    {
        base.Show();
        LoadSetting();
    }

    public override void Hide()
    {
        base.Hide();
    }

    private void Update()
    {
    }

    private void SetSFXVolume(float changedValue)
    {
        // The bottom tenth of the slider range counts as mute: with a range of 0 to 1, any value
        // up to 0.1 is stored as -80 instead.
        if (changedValue <= sliderSfx.minValue + (sliderSfx.maxValue - sliderSfx.minValue) / 10)
        {
            changedValue = -80;
        }
        databaseManager.settings.FXSoundVolume = changedValue;
        AudioManager.Instance.SyncAuidoMixer();
        // Saves only when the value has moved more than 0.2 from the last saved one: with 0.5
        // saved, dragging to 0.6 is not saved, but 0.75 is and becomes the new reference. Smaller
        // moves stay in memory until the back button saves.
        if (Mathf.Abs(changedValue - previousSFXVolume) > .2f)
        {
            previousSFXVolume = changedValue;
            databaseManager.settings.Save();
        }
    }

    private void SetMusicVolume(float changedValue)
    {
        // Same mute rule as the effects slider, using the music slider's own range.
        if (changedValue <= sliderMusic.minValue + (sliderMusic.maxValue - sliderMusic.minValue) / 10)
        {
            changedValue = -80;
        }
        databaseManager.settings.MusicVolume = changedValue;
        AudioManager.Instance.SyncAuidoMixer();
        if (Mathf.Abs(changedValue - previousMusicVolume) > .2f)
        {
            previousMusicVolume = changedValue;
            databaseManager.settings.Save();
        }
    }

    private void SetSensitivity(float changedValue)
    {
        // Not saved here; the value reaches storage through the back button's save or another save
        // call.
        databaseManager.settings.Sensitivity = changedValue;
    }

    private void ABtestFullORShootingAuto()
    {
        Text buttonText = testAutoSnap.GetComponentInChildren<Text>();
        // The button's label doubles as the toggle state: any text other than "Manual_mode" turns
        // auto-targeting on and shows "Manual_mode", and that label turns it off again.
        if (buttonText.text != "Manual_mode")
        {
            buttonText.text = "Manual_mode";
            CameraController.Instance.AutoTargetMode = true;
        }
        else
        {
            buttonText.text = "Auto_Mode";
            CameraController.Instance.AutoTargetMode = false;
        }
    }

    private void LoadSetting()
    {
        // Assigning Slider.value fires onValueChanged when the value differs, so loading also runs
        // the setters above.
        sliderMusic.value = databaseManager.settings.MusicVolume;
        sliderSfx.value = databaseManager.settings.FXSoundVolume;
        sliderSensitivity.value = databaseManager.settings.Sensitivity;

        int qIndex = databaseManager.settings.QualityIndex;

        // SetQuality also plays a click, saves, and colours the buttons; the loop below colours
        // them again from the same index.
        SetQuality(qIndex);

        for (int i = 0; i < qualityButtonsImage.Length; i++)
        {
            if (i == qIndex)
            {
                qualityButtonsImage[i].color = qualityActiveColor;
            }
            else
            {
                qualityButtonsImage[i].color = qualityDeativeColor;
            }
        }
    }

    public void SetQuality(int Index)
    {
        AudioManager.Instance.SFX.PlayClick();
        databaseManager.settings.QualityIndex = Index;
        databaseManager.settings.Save();
        QualitySettings.SetQualityLevel(Index);

        // An index outside 0 to 2 matches no button, so all three take the inactive colour.
        for (int i = 0; i < qualityButtonsImage.Length; i++)
        {
            if (i == Index)
            {
                qualityButtonsImage[i].color = qualityActiveColor;
            }
            else
            {
                qualityButtonsImage[i].color = qualityDeativeColor;
            }
        }

        // Index 0 turns both effects off, 1 keeps vintage only, 2 turns both on; any other index
        // leaves the camera effects as they were.
        if (Index == 0)
        {
            CameraController.Instance.QualityFXVintage(false);
            CameraController.Instance.QualityFXVBloom(false);
        }
        else if (Index == 1)
        {
            CameraController.Instance.QualityFXVintage(true);
            CameraController.Instance.QualityFXVBloom(false);
        }

        if (Index == 2)
        {
           CameraController.Instance.QualityFXVintage(true);
           CameraController.Instance.QualityFXVBloom(true);
        }
    }
}
