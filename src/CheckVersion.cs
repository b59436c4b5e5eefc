/*
 * On start, this turns the installed app version into a number and hides both update pages. After
 * a six-second real-time wait it reads the normal and forced update thresholds from GameAnalytics
 * remote configs and stores them in the database manager's version record. It then compares the
 * installed version with the stored thresholds and shows at most one update page. The static flags
 * tell other code which prompt has been raised.
 */
using GameAnalyticsSDK;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CheckVersion : MonoBehaviour
{
    [SerializeField] private GameObject forceUpdatePage;
    [SerializeField] private GameObject normalUpdatePage;
    [SerializeField] private Button downloadUpdateBtn;
    [SerializeField] private Button backBtn;
    public static bool NormalUpdate { get; private set; }
    public static bool ForcelUpdate { get; private set; }

    private float currentInstalledVersion;

    void Start()
    {
        // Strips the letters f, a, b, p and v, so "v1.5" becomes "1.5" and parses as 1.5. The
        // invariant culture makes a dot the decimal separator on every device locale.
        string versionNumber = Application.version.Replace("f", "").Replace("a", "").Replace("b", "").Replace("p", "").Replace("v", "");
        currentInstalledVersion = (float)double.Parse(versionNumber, System.Globalization.CultureInfo.InvariantCulture);

        // Both pages start hidden, and only CheckingNormalForceVer turns one on.
        forceUpdatePage.SetActive(false);
        normalUpdatePage.SetActive(false);
        CheckUpdateVersion();

        downloadUpdateBtn.onClick.AddListener(DownloadGame);
        // Back deactivates this whole object, not just the visible page.
        backBtn.onClick.AddListener(() => { gameObject.SetActive(false); });
    }
    private void DownloadGame()
    {
        Application.OpenURL(IAPManager.Instance.GetStorAddress());
    }

    #region CheckingUpdatePages
    public void ShowNormalUpdate(bool value)
    {
        normalUpdatePage.SetActive(value);
        backBtn.gameObject.SetActive(value);
        downloadUpdateBtn.gameObject.SetActive(value);
        NormalUpdate = true;
    }
    public void ShowForcelUpdate(bool value)
    {
        forceUpdatePage.SetActive(value);
        // A forced update shows the download button but hides back, so the page cannot be
        // dismissed.
        backBtn.gameObject.SetActive(!value);
        downloadUpdateBtn.gameObject.SetActive(value);
        ForcelUpdate = true;
    }

    public void CheckUpdateVersion()
    {
        StartCoroutine(OfflineCheck());
    }
    IEnumerator OfflineCheck()
    {
        // Real-time waiting ignores Time.timeScale, so the check still runs while the game is
        // paused.
        yield return new WaitForSecondsRealtime(6);
        if (GameAnalytics.IsRemoteConfigsReady())
        {
            string getForceUpdate = GameAnalytics.GetRemoteConfigsValueAsString("ForceUpdate");
            string getNormalUpdate = GameAnalytics.GetRemoteConfigsValueAsString("NormalUpdate");
            // Both values must be non-empty. Otherwise the thresholds already in the database stay
            // as they are.
            if (!string.IsNullOrEmpty(getForceUpdate) && !string.IsNullOrEmpty(getNormalUpdate))
            {
                DatabaseManager.Instance.version.SetVersion(float.Parse(getNormalUpdate, System.Globalization.CultureInfo.InvariantCulture), float.Parse(getForceUpdate, System.Globalization.CultureInfo.InvariantCulture));
                Debug.Log("Version : " + getNormalUpdate + " : " + getForceUpdate);
            }
        }
        CheckingNormalForceVer();
    }
    void CheckingNormalForceVer()
    {
        // If the installed version is at or above both thresholds, no page is shown.
        if(currentInstalledVersion >= DatabaseManager.Instance.version.forceUpdateVersion && currentInstalledVersion >= DatabaseManager.Instance.version.normalUpdateVersion)
        { return; }

        // The forced update wins over the normal one, and a zero threshold counts as unset.
        // Installed 1.2, force 1.5, normal 1.4 gives the force page. Installed 1.2, force 0,
        // normal 1.4 gives the normal page.
        if(DatabaseManager.Instance.version.forceUpdateVersion > currentInstalledVersion && DatabaseManager.Instance.version.forceUpdateVersion != 0)
        {
            ShowForcelUpdate(true);
        }
        else if (DatabaseManager.Instance.version.normalUpdateVersion > currentInstalledVersion && DatabaseManager.Instance.version.normalUpdateVersion != 0) 
        {
            ShowNormalUpdate(true);
        }
    }
    #endregion
}
