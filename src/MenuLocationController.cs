/*
 * Runs a menu backdrop scene: it cuts between child cameras, spawns the player's selected
 * character holding a gun at a spawn point, and sets the scene fog. Start picks the first camera
 * and the character, then Update switches cameras once the active one has stopped or jumped.
 */
using Michsky.UI.Shift;
using UnityEngine;


public class MenuLocationController : MonoBehaviour
{
    [SerializeField]
    private Transform playerSpwanPoint;

    [SerializeField]
    private Camera[] cameras;

    [SerializeField]
    private Vector2 randomCameraCut;
    Animator animator;

    /// <summary>
    /// x is the fog start distance and y the end distance; Start applies both to RenderSettings.
    /// </summary>
    [Space]
    [SerializeField]
    private Vector2 fogDeapth = new Vector2(0,300);
    [SerializeField]
    private Color fogColor = Color.gray;

    float timerCameraCut;
    float nextCutTime;

    Transform activeCamera;
    int currentCameraTarget;
    int previousCameraTarget;
    Vector3 pteviousCameraPos;


    GameObject characterInStage;

    AudioListener audioListenrt;


    void Start()
    {
        // Falls back to every Camera under this object when none are assigned.
        if (cameras == null || cameras.Length == 0)
            cameras = GetComponentsInChildren<Camera>();

        animator = GetComponentInChildren<Animator>();

        nextCutTime = Random.Range(randomCameraCut.x, randomCameraCut.y);

        ActiveRandomCamera();

        InstnaceCharacter();

        RenderSettings.fogColor = fogColor;
        RenderSettings.fogStartDistance = fogDeapth.x;
        RenderSettings.fogEndDistance = fogDeapth.y;

    }

    // Update is called once per frame
    void Update()
    {
        timerCameraCut += Time.deltaTime;
        // Distance the active camera moved since the last frame, used to tell when its movement
        // has stopped or jumped.
        float vel = Vector3.Distance( activeCamera.position,pteviousCameraPos );
        if (timerCameraCut > 1)
        {
            {
                // After at least one second on a camera, cuts when it has stopped (under 0.001) or
                // moved more than one unit in a single frame.
                if (vel < 0.001f || vel >1)
                {
                    ActiveRandomCamera();


                    timerCameraCut = 0;
                    nextCutTime = Random.Range(randomCameraCut.x, randomCameraCut.y);
                }
            }
        }

        pteviousCameraPos = activeCamera.position;
    }



    void ActiveRandomCamera()

    {
        // Picks a random index different from the last one; with a single camera the loop accepts
        // index 0 at once.
        do
        {
            currentCameraTarget = Random.Range(0, cameras.Length);
        } while (cameras.Length > 1 && currentCameraTarget == previousCameraTarget);


        previousCameraTarget = currentCameraTarget;
        animator.StopPlayback();

        // Every camera's AudioListener is disabled, the chosen one included, and only the chosen
        // camera's object stays active.
        for (int i = 0; i < cameras.Length; i++)
        {
            audioListenrt = cameras[i].GetComponent<AudioListener>();
            if(audioListenrt)
            {
                audioListenrt.enabled = false;
            }
            if (i == currentCameraTarget)
                cameras[i].gameObject.SetActive(true);
            else
                cameras[i].gameObject.SetActive(false);
        }



        activeCamera = cameras[currentCameraTarget].transform;

        animator.Play(0);
    }

    void InstnaceCharacter()
    {
        // Saves the character profile, then replaces any character shown before with the currently
        // selected prefab, parented to the spawn point.
        DatabaseManager.Instance.CharactersProfile.Save();
        Destroy(characterInStage);
       characterInStage = Instantiate( DatabaseManager.Instance.CharactersProfile.GetCharPrefab(), playerSpwanPoint);

        // Alternates every 30 seconds of play time: Time.time 75 gives 15, so 0 (hand gun); 100
        // gives 40, so 1 (machine gun). The same id picks the gun and the MenuIdle animation.
        int idleMenuId =  (Time.time % 60) < 30 ? 0 : 1;

        var hands = characterInStage.GetComponentsInChildren<Transform>();
        for (int i = 0; i < hands.Length; i++)
        {
                if (hands[i].name.Equals("Gun_Shoot_point"))
                {
                // A gun is attached to every child named Gun_Shoot_point, with its local rotation
                // zeroed so it lines up with that point.
                GameObject gun =Instantiate(idleMenuId == 0?  DatabaseManager.Instance.HandGunsProfile.GetGunPrefab(): DatabaseManager.Instance.MachinGunsProfile.GetGunPrefab(), hands[i]);

                gun.transform.localEulerAngles = Vector3.zero;
                }
        }
        characterInStage.GetComponent<Animator>().SetInteger("MenuIdle",idleMenuId);
        characterInStage.GetComponent<Animator>().SetTrigger("MenuIdleTrigger");
    }
}
