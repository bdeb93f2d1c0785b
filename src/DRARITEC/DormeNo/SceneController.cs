/*
 * Keeps this scene object's GameObject alive across scene loads once Start runs.
 */
using UnityEngine; 
using UnityDI;
using UnityDI.SceneObjectBinding;

namespace DRARITEC.DormeNo
{
    public class SceneController : SceneObject
    {
        public void Start()
        {
            DontDestroyOnLoad(gameObject);
        }
    }
}
