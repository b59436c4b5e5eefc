/*
 * Requests a Tapsell ad for the inspector zone at Start. allowToPlay becomes true through the
 * first callback and false through the second. Awake publishes the static instance.
 */
using TapsellSDK;
using UnityEngine;

public class TapsellManager : MonoBehaviour
{
    public static TapsellManager Instance;

    [SerializeField] string zoneId;
    [HideInInspector] public bool allowToPlay;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        Tapsell.RequestAd(zoneId, ad => allowToPlay = true, zone => allowToPlay = false);
    }
}
