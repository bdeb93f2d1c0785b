/*
 * Pins this object's world rotation to its Awake value after every frame's updates.
 */
using UnityEngine;

public class UI_nonRotate : MonoBehaviour
{
    Quaternion rotation;

    void Awake()
    {
        rotation = transform.rotation;
    }

    void LateUpdate()
    {
        transform.rotation = rotation;
    }
}
