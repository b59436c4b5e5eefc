// Stands in for the Camera Filter Pack "TV Vintage" camera effect, which Menu_Setting switches on and off through
// CameraController. Nothing is rendered here.
using UnityEngine;

public class CameraFilterPack_TV_Vintage : MonoBehaviour
{
}
