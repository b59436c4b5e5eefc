/*
 * Sample panel of weapon stat sliders. While show is true, OnGUI refreshes the ShotRate slider on
 * every sixth frame, using the first handgun's current and upgraded shot speed against a maximum
 * of 10.
 */
using UnityEngine;
using UnityEngine.UI;

public class Sample_StatusSlider : MonoBehaviour
{

    [System.Serializable]
    public class InfoSliderClass
    {
        public Slider slider, sliderPreview;
        public Text txt,offsetValueAfterUpgradeTxt;

        public void SetOffsetUpgradeTxt(string txt,Color c)
        {
            offsetValueAfterUpgradeTxt.color = c;
            offsetValueAfterUpgradeTxt.text = txt;
        }

        public void SetSliderValue(float sliderValue, float sliderPreviewValue, float maxValue,float changeSpeed)
        {
            // Each call moves the slider a fraction of the way toward value / max, using unscaled
            // time so it ignores timeScale. For example, 7 against a maximum of 10 targets 0.7.
            // The text rounds to one decimal, so 7.26 shows 7.3.
            slider.value = Mathf.Lerp(slider.value, sliderValue / maxValue, changeSpeed * Time.unscaledDeltaTime);
            sliderPreview.value = Mathf.Lerp(sliderPreview.value, sliderPreviewValue / maxValue, changeSpeed * Time.unscaledDeltaTime);
            txt.text = ((Mathf.Round(sliderValue * 10.0f) / 10.0f).ToString());
        }
    }

    [Separator("Sliders")]
    [SerializeField]
    private InfoSliderClass ShotRate;
    [SerializeField]
    private InfoSliderClass accuracy;
    [SerializeField]
    private InfoSliderClass reloadTime;
    [SerializeField]
    private InfoSliderClass bulletPower;
    [SerializeField]
    private InfoSliderClass magazineSize;
    [SerializeField]
    private InfoSliderClass maxZoom;

    [SerializeField]
    private float sliderSpeed = 5.0f;
    [SerializeField]
    private Color sliderUpColor = Color.green;
    [SerializeField]
    private Color sliderDownColor = Color.red;


    int sliderSpeedFramesCompute= 6;
    int sliderSpeedFramesCount;

    bool show;

    private void OnGUI()
    {
        if (!show)
            return;
        // A frame count modulo 6 of zero runs the update once per six frames. The speed is
        // multiplied by 6 to make up for the skipped frames.
        sliderSpeedFramesCount = Time.frameCount % sliderSpeedFramesCompute;
        switch (sliderSpeedFramesCount)
        {
            case 0:
                ShotRate.SetSliderValue(
                    DatabaseManager.Instance.HandGunsProfile.Items[0].SpeedShot, DatabaseManager.Instance.HandGunsProfile.Items[0].SpeedShotUgrade,10, 
                    sliderSpeed* sliderSpeedFramesCompute);
                break;

            default:
                break;
        }
    }

    private void Start()
    {

    }

    private void Update()
    {

    }
}
