/*
 * Mirrors the progress of the sibling UserInputReleaseInteractiveObject on a slider every frame,
 * and plays the water-take sound while that progress is full.
 */
using System;
using DG.Tweening;
using DRARITEC.Audio;
using DRARITEC.DormeNo;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.View
{
    public class WaterCan : MonoBehaviour
    {
        [SerializeField] 
        private Slider _slider;

        private UserInputReleaseInteractiveObject _pressInteractiveObject;

        private void Awake()
        {
            _pressInteractiveObject = GetComponent<UserInputReleaseInteractiveObject>();
        }

        private void Update () 
        {
            _slider.value = _pressInteractiveObject.Progress;
            // This is an exact comparison, so the sound plays only on frames where progress is
            // exactly 1, and it plays again on each such frame.
            if (_slider.value == 1)
            {
                Sound.Water_Take.Play(transform);
            }
        }
    }
}
