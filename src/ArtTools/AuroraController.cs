/*
 * Cycles named float properties of the renderer's material between 0 and 1 over time. Start reads
 * each property's current value from the material as its starting point. Every physics step then
 * moves the value by Speed per second, wraps it to the opposite end of the range, and writes it
 * back to the material.
 */
using System;
using UnityEngine;

namespace ArtTools
{
    public class AuroraController : MonoBehaviour
    {
        /// <summary>
        /// One animated property: Name must match a float property of the material's shader, and
        /// CurrentValue holds the running value between steps. With Speed limited to 0 to 1, a full
        /// cycle takes at least one second; Speed 0.5 takes two.
        /// </summary>
        [Serializable]
        internal class MaterialParameter
        {
            public string Name;
            [Range(0f, 1f)]
            public float Speed;
            public bool InvertedSpeed;
            [HideInInspector]
            public float CurrentValue;
        }
            
        [SerializeField]
        private MaterialParameter[] _materialParameters;

        private Renderer _renderer;

        private void Start()
        {
            _renderer = GetComponent<Renderer>();
            if (_renderer == null)
            {
                Debug.LogError("Не указан Renderer");
            }

            foreach (MaterialParameter parameter in _materialParameters)
            {
                parameter.CurrentValue = GetMaterialParameter(parameter.Name);
            }
        }

        private void FixedUpdate()
        {
            foreach (MaterialParameter parameter in _materialParameters)
            {
                if (!parameter.InvertedSpeed)
                {
                    parameter.CurrentValue += parameter.Speed * Time.fixedDeltaTime;
                    // On reaching 1 the value jumps straight to 0 and drops any overshoot, so the
                    // property loops as a sawtooth rather than bouncing back.
                    if (parameter.CurrentValue >= 1)
                    {
                        parameter.CurrentValue = 0;
                    }
                }
                else
                {
                    parameter.CurrentValue -= parameter.Speed * Time.fixedDeltaTime;
                    if (parameter.CurrentValue <= 0)
                    {
                        parameter.CurrentValue = 1;
                    }
                }


                SetMaterialParameter(parameter.CurrentValue, parameter.Name);
            }
        }

        private void SetMaterialParameter(float value, string parName)
        {
            // Renderer.material gives this renderer its own material instance, so other objects
            // sharing the material are not changed.
            _renderer.material.SetFloat(parName, value);
        }

        private float GetMaterialParameter(string parName)
        {
            return _renderer.material.GetFloat(parName);
        }
    }
}
