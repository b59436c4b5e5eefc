/*
 * Serves the in-level HUD buttons and input. It toggles pause through GameManager, returns to the
 * main menu, reads the two movement axes and holds the on-screen joystick. Awake publishes the
 * instance.
 */
using UnityEngine;

public class InputManager : MonoBehaviour
{
    public static InputManager instance;

    public Joystick Joy = new Joystick();

    bool pause;

    public float Horizontal { get { return Input.GetAxis("Horizontal"); } }
    public float Vertical { get { return Input.GetAxis("Vertical"); } }

    private void Awake()
    {
        instance = this;
    }

    #region Buttons
    public void BtnPauseGame()
    {
        // The local flag flips on each press and is handed to GameManager, so presses alternate
        // pause and resume.
        pause = !pause;
        GameManager.instance.SetPauseGame(pause);
    }

    public void BtnPauseBackToMainMenu()
    {
        // Cleared so the next level's first pause press pauses again instead of resuming.
        pause = false;
        GameManager.instance.SetPauseGame(false);
        GameManager.instance.PauseBackToMainMenu();
    }
    #endregion

    [System.Serializable]
    public class Joystick
    {
        public GameObject analog;

        public void ActivateAnalog(bool value)
        {
            analog.SetActive(value);
        }
    }
}
