/*
 * Logs "Enter" whenever another collider enters this object's trigger.
 */
using UnityEngine;

public class TestTrigger : MonoBehaviour
{

    void OnTriggerEnter(Collider other)
    {
        Debug.Log("Enter");
    }
}
