/*
 * A level button on the map. Init wires the click action, frame sprite, name, lock state and up to
 * five star images. Select and UnSelect change the highlight and wave effect only while the level
 * is unlocked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UILevelItem : MonoBehaviour
{
    private const string HideBuy = "HideBuy";

    [SerializeField]
    private Button button;
    [SerializeField]
    private Image Frame;
    [SerializeField]
    private Text lvlTxt;
    [SerializeField]
    private Image[] Stars;

    [SerializeField]
    private GameObject lockRoot;
    [SerializeField]
    private GameObject WaveFX;

    [HideInInspector]
    public bool internalLock;

    [SerializeField]
    Color stateActiveColor = Color.blue;
    [SerializeField]
    Color stateDoneColor = Color.green;
    [SerializeField]
    Color stateLockColor = Color.gray;

    [SerializeField]
    Color starDone = Color.yellow;
    [SerializeField]
    Color starinComplete = Color.gray;

    public int tesst;

    public void Init(UnityAction action, Sprite frame, string lvlName, bool[] stars, bool _lock)
    {
        Frame.sprite = frame;
        lvlTxt.text = lvlName;

        // Old listeners are removed first, so re-initialising a pooled item leaves one click
        // action.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(action);

        // The assignment stores the lock in internalLock and toggles lockRoot in one step. Select
        // and UnSelect read internalLock later.
        lockRoot.SetActive(internalLock = _lock);
        WaveFX.SetActive(false);

        if (_lock)
            Frame.color = stateLockColor;
        else
            Frame.color = stateDoneColor;

        // The loop always covers five slots, so Stars needs at least five images. Entries beyond
        // five are ignored. With three stars, three images show and two are hidden. On a locked
        // level every shown star uses the incomplete color.
        for (int i = 0; i < 5; i++)
        {
            if (stars.Length > 0 && i < stars.Length)
            {
                Stars[i].color = stars[i] && !_lock ? starDone : starinComplete;
                Stars[i].gameObject.SetActive(true);
            }
            else
            {
                Stars[i].gameObject.SetActive(false);
            }
        }
    }

    public void Select()
    {
        if (!internalLock)
        {
            Frame.color = stateActiveColor;
            WaveFX.SetActive(true);
        }
    }

    public void UnSelect()
    {
        if (!internalLock)
        {
            Frame.color = stateDoneColor;
            WaveFX.SetActive(false);
        }
    }
}
