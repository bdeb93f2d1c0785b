/*
 * Flies a seed from just below the injected camera into its local origin over roughly a hundred
 * frames, then plays the planting sound. Plant places the object and starts the Move coroutine.
 * Move shapes the path with three animation curves, one for each axis.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DRARITEC.Audio;
using DRARITEC.DormeNo;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.View
{
    public class PlantedSeed : SceneObject
    {
        [SerializeField] 
        private AnimationCurve _xMoving;
        [SerializeField] 
        private AnimationCurve _yMoving;
        [SerializeField] 
        private AnimationCurve _zMoving;

        [Dependency]
        public Camera Camera { get; set; }

        public void Plant()
        {
            // The start point is one unit below the camera in world space, so the flight always
            // starts from the viewer.
            transform.position = Camera.transform.position + Vector3.down;

            StartCoroutine(Move());
        }

        private IEnumerator Move()
        {
            var startPosition = transform.localPosition;
            
            // The step is 0.01 per frame, so the loop runs about a hundred frames, each waiting
            // for the end of the frame.
            for (float i = 0f; i < 1; i+= 0.01f)
            {
                var newPos = Vector3.Lerp(startPosition, Vector3.zero, i);
                // Each axis of the straight-line position is scaled by its own curve at the same
                // progress. For example, at i = 0.5 with a start x of 4, the lerp gives 2, and a
                // curve value of 1.5 makes x equal 3.
                transform.localPosition = new Vector3(newPos.x*_xMoving.Evaluate(i), newPos.y*_yMoving.Evaluate(i), newPos.z*_zMoving.Evaluate(i));
                yield return new WaitForEndOfFrame();
            }
            
            Sound.Plant_Set.Play(transform);
        }
    }
}
