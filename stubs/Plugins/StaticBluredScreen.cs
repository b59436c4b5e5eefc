// Stands in for StaticBluredScreen, the UI image behind a popup that shows the blurred screen (PopUpController
// hands it the main camera's texture). Nothing is drawn here.
using UnityEngine;

public class StaticBluredScreen : MonoBehaviour
{
    public Texture texture;
}
