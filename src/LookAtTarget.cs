using UnityEngine;

public class LookAtTarget : MonoBehaviour {

    /// <summary>
    /// Must be assigned in the inspector; LookAt is called with it every frame.
    /// </summary>
    public Transform target;
	
	// Update is called once per frame
	void Update () 
    {
        transform.LookAt(target);
	}
}
