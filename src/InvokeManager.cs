/*
 * Runs actions after a delay using coroutines on one lazily created game object. Add starts a
 * coroutine and files it under a new string id. Remove stops it by that id. CoroutineManager uses
 * it with real time so actions still fire while the game is paused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class InvokeManager : MonoBehaviour
{
    private static InvokeManager m_instance;

    public static InvokeManager Instance
    {
        get
        {
            // Unity's check also sees a destroyed instance as missing, so a new object is made
            // after a scene unload destroys the old one.
            if (!m_instance)
            {
                m_instance = new GameObject("InvokeManager").AddComponent<InvokeManager>();
            }
            return m_instance;
        }
    }

    private readonly Dictionary<string, Coroutine> invokes = new Dictionary<string, Coroutine>();
    private int lastId;

    /// <summary>
    /// Runs the action after delay seconds, of game time when scaledTime, else of real time; returns its id for Remove.
    /// </summary>
    public string Add(UnityAction action, float delay, bool scaledTime = true)
    {
        // Ids are "1", "2" and so on, unique per instance. A newly created instance counts from
        // "1" again.
        string id = (++lastId).ToString();
        invokes[id] = StartCoroutine(InvokeCoroutine(id, action, delay, scaledTime));
        return id;
    }

    public void Remove(string id)
    {
        // A null id, an unknown id, or the id of an action that has already run is ignored.
        if (id != null && invokes.TryGetValue(id, out Coroutine coroutine))
        {
            StopCoroutine(coroutine);
            invokes.Remove(id);
        }
    }

    IEnumerator InvokeCoroutine(string id, UnityAction action, float delay, bool scaledTime)
    {
        if (scaledTime)
        {
            yield return new WaitForSeconds(delay);
        }
        else
        {
            yield return new WaitForSecondsRealtime(delay);
        }
        // The entry is removed before the action runs, so the action may call Remove with its own
        // id or Add new ones.
        invokes.Remove(id);
        action();
    }
}
