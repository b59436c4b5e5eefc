using UnityEngine.Events;

public class CoroutineManager
{
    public static readonly CoroutineManager Instance = new CoroutineManager();

    /// <summary>
    /// Runs the action after delay seconds of real time (it runs while the game is paused too), through InvokeManager.
    /// </summary>
    public void CallAction(UnityAction action, float delay)
    {
        InvokeManager.Instance.Add(action, delay, false);
    }
}
