/*
 * Pauses or resumes play by setting Unity's global time scale to 0 or 1.
 */
using UnityEngine;

public static class TimeManager
{
    public static void Pause()
    {
        Time.timeScale = 0.0f;
    }

    public static void Resume()
    {
        Time.timeScale = 1.0f;
    }
}
