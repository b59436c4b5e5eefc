/*
 * Runs a cutscene object, driven by a Timeline or an Animator, for a fixed time and then hands
 * control back to the player. Start finds the duration, freezes the player and hides the HUD,
 * points CameraController at a child camera, and places the cutscene at the player's pose or at an
 * overridden one. For a Timeline, LateUpdate keeps the camera following whichever child camera is
 * active. CheckingCutscene waits out the duration, restores the HUD, the player's biped and the
 * shadow distance, and then destroys the object or parents it under LevelManager.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Playables;

public class CutsceneManager : MonoBehaviour
{
    public enum Type
    {
        Intro,
        Fail,
        Win,
        Dead,
        MiddleGame
    }

    public Type cutsceneType;

  
    /// <summary>
    /// Set in Awake, so the most recent cutscene to wake is the one returned.
    /// </summary>
    static CutsceneManager instance;

    public static CutsceneManager Instance { get { return instance; } }

    Camera[] camers;

    public bool childPlayer = false;

    [Space]
    public Transform humanoidPlayerCenter;

    [Space]
    public bool overridePosition;
    public Vector3 positionCenter;
    public bool overrideRotation;
    public float rotationAngle;
    
    Animator animator;
    PlayableDirector timeLineDirector;

    float animationDuration;

    public float GetanimationDuration
    {
        get
        {
            return animationDuration;
        }
    }

    Transform playerBiped;

    float initShadowQualityDistance;

    void Awake()
    {
        instance = this;
    }
    
    /// <summary>
    /// Each child camera is deactivated here; CameraController receives the chosen camera's
    /// transform and component.
    /// </summary>
    IEnumerator Start()
    {
        camers = GetComponentsInChildren<Camera>(true);

        int currentActiveIndex = Random.Range(0, camers.Length);

        for (int i = 0; i < camers.Length; i++)
        {
            camers[i].gameObject.SetActive(false);
            camers[i].enabled = false;
        }

        timeLineDirector = GetComponent<PlayableDirector>();

        if (timeLineDirector != null)
        {
            animationDuration = (float)timeLineDirector.duration;
        }
        else
        {
            animator = GetComponent<Animator>();
            // Waits a frame so the Animator has clip info to report; the first clip of layer 0
            // gives the duration.
            yield return null;
            animationDuration = animator.GetCurrentAnimatorClipInfo(0)[0].clip.length;
        }


        yield return null;

        PlayerManager.Instance.SetStartCutScene();
        HUD.instance.ActivateAllButtonsRoot(false);
        HUD.instance.ActivateAnalog(false);
		HUD.instance.TurnOnPointer(false);

        if (camers.Length > 0)
        {
            CameraController.Instance.setCamState(CameraController.CameState.Cutscene, camers[(currentActiveIndex)].transform);
            CameraController.Instance.cutsceneCamera = camers[currentActiveIndex];
        }

        if (childPlayer)
        {
            playerBiped = PlayerManager.Instance.controller.BipedRootObject;

            // Moves the player's biped under the cutscene and disables the character's Animator,
            // so the cutscene animation moves the biped instead.
            if(humanoidPlayerCenter)
                playerBiped.parent = humanoidPlayerCenter;
            else
                playerBiped.parent = transform;

            PlayerManager.Instance.controller.CharacterObject.GetComponent<Animator>().enabled = false;

            yield return null;

            // Rebind is needed after a frame so the child animators pick up the biped that has
            // just been added to the hierarchy.
            foreach (var a in GetComponentsInChildren<Animator>())
            {
                a.Rebind();
            }
        }

        if(!overridePosition)
            positionCenter = PlayerManager.Instance.transform.position;

        var ang = Quaternion.identity;
        if (!overrideRotation)
            ang = PlayerManager.Instance.transform.rotation;
        else
            ang.eulerAngles = new Vector3(0, rotationAngle, 0);
           
        transform.SetPositionAndRotation(positionCenter,ang);
        
        // Saved so CheckingCutscene can restore it after raising it to 40 for the cutscene.
        initShadowQualityDistance = QualitySettings.shadowDistance;
        QualitySettings.shadowDistance = 40f;

        StartCoroutine(CheckingCutscene());
    }

    /// <summary>
    /// A Timeline can switch cameras on and off, so each frame the first active child camera is
    /// handed to CameraController.
    /// </summary>
    private void LateUpdate()
    {
        if(timeLineDirector != null)
        {
            for (int i = 0; i < camers.Length; i++)
            {
                if (camers[i] && camers[i].gameObject.activeSelf)
                { 
                    CameraController.Instance.setCamState(CameraController.CameState.Cutscene, camers[i].transform);                
                    CameraController.Instance.cutsceneCamera = camers[i];
                    break;
                }
            }
        }
    }

    IEnumerator CheckingCutscene()
    {
        // Waits in scaled time, so pausing with timeScale 0 also delays the end of the cutscene.
        yield return new WaitForSeconds(animationDuration);


        HUD.instance.ActivateAllButtonsRoot(true);
        HUD.instance.ActivateAnalog(true);
        HUD.instance.InteractibleAllButtons(true);
		HUD.instance.TurnOnPointer (true);

        // The biped is returned to the character only if the player is alive and the character
        // object still exists.
        if (childPlayer)
            if(playerBiped)
                if(!PlayerManager.Instance.Dead)
                    if(PlayerManager.Instance.controller.CharacterObject)
                       playerBiped.parent = PlayerManager.Instance.controller.CharacterObject.transform;

        if (PlayerManager.Instance.Dead)
        {          
            transform.SetParent(LevelManager.Instance.transform);
        }
        else
        {
            // Destroy only takes effect at the end of the frame, so the rest of this coroutine,
            // including restoring the shadow distance, still runs.
            Destroy(gameObject);
        }

        if (!PlayerManager.Instance.Dead)
        {
            // In Mission mode only Intro and MiddleGame cutscenes end the cutscene state; after
            // Fail, Win or Dead it is left in place.
            if (GameManager.instance.gameMod != GameManager.GameMod.Mission  || cutsceneType == Type.Intro || cutsceneType == Type.MiddleGame)
                PlayerManager.Instance.SetEndCutscene();
        }

        QualitySettings.shadowDistance = initShadowQualityDistance;
    }
}
