/*
 * Once at start, copies the main body's material onto each listed part renderer, skipping empty
 * slots.
 */
using UnityEngine;

public class CarSyncPartsColor : MonoBehaviour {
    [SerializeField]
    MeshRenderer MainMesh;
    [SerializeField]
    MeshRenderer[] PartMeshs;

    void Start()
    {
        foreach (MeshRenderer item in PartMeshs)
        {
            if (item)
                item.material = MainMesh.material;
        }
    }
}
