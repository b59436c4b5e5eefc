/*
 * Stores booleans in PlayerPrefs as the ints 1 and 0, so any other stored int reads as false. The
 * ref overloads keep the variable's current value when the key is absent.
 */
using UnityEngine;

public static class PlayerPrefsHelper
{
    public static bool GetBool(string key, bool defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
    }

    public static void GetBool(string key, ref bool value)
    {
        value = GetBool(key, value);
    }

    public static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    public static void GetInt(string key, ref int value)
    {
        value = PlayerPrefs.GetInt(key, value);
    }
}
