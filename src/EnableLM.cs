/*
 * When _LightmapsOn is cleared, enables the NOLMS shader keyword on the renderer's first material
 * at start.
 */
using UnityEngine;


public class EnableLM : MonoBehaviour {

    [SerializeField] private  bool _LightmapsOn = true;

    private void Start () {
        if (!_LightmapsOn)
        {
            Renderer rend = GetComponent<Renderer>();
            // Renderer.materials returns per-renderer instances, so only this renderer is
            // affected.
            Material[] mat = rend.materials;
            mat[0].EnableKeyword("NOLMS");
        }
	}
}
