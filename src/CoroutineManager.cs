using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class CoroutineManager : MonoBehaviour
{
    private static CoroutineManager m_instance;

    public static CoroutineManager Instance
    {
        get
        {
            if (!m_instance)
            {
                m_instance = new GameObject("CoroutineManager").AddComponent<CoroutineManager>();
            }
            return m_instance;
        }
    }

    /// <summary>
    /// Runs the action after delay seconds of real time (it runs while the game is paused too).
    /// </summary>
    public void CallAction(UnityAction action, float delay)
    {
        StartCoroutine(CallActionCoroutine(action, delay));
    }

    IEnumerator CallActionCoroutine(UnityAction action, float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        action();
    }
}
