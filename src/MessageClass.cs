/*
 * Inspector text in English and Farsi with an icon. GetMessage gives the Farsi text for any
 * language setting other than English.
 */
using UnityEngine;

[System.Serializable]
public class MessageClass
{
    [Multiline]
    public string English;
    [Multiline]
    public string Farsi;
    public Sprite icon;

    public string GetMessage
    {
        get { return DatabaseManager.Instance.settings.language == DatabaseManager.Settings.Language.English ? English : Farsi; }
    }
}
