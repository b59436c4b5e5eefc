// Stands in for the SleekRender bloom post effect (namespace SleekRender): the camera's effect component and its
// settings asset, which CameraController swaps and switches on and off. Nothing is rendered here.
using UnityEngine;

namespace SleekRender
{
    public class SleekRenderSettings : Object
    {
    }

    public class SleekRenderPostProcess : MonoBehaviour
    {
        public SleekRenderSettings settings;
    }
}
