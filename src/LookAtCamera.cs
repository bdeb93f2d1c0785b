/*
 * Turns the object every frame so that its forward axis points at the injected camera.
 */
using UnityEngine;
using UnityDI;
using UnityDI.SceneObjectBinding;

public class LookAtCamera : SceneObject
{
    [Dependency]
    public Camera Camera { get; set; }

    void Update()
    {
        transform.LookAt(Camera.transform);
    }
}
