/*
 * Creates an instance of the assigned prefab on Awake and keeps it alive across scene loads. Each
 * Awake of this component creates another one.
 */
using UnityDI;
using UnityEngine;
using UnityDI.SceneObjectBinding;

namespace DRARITEC.Audio
{
    public class SoundController : SceneObject
    {
        [SerializeField] private GameObject _soundControllerPrefab;

        public override void Awake()
        {
            base.Awake();
            DontDestroyOnLoad(Instantiate(_soundControllerPrefab));
        }

        public void Start()
        {
        }
    }
}
