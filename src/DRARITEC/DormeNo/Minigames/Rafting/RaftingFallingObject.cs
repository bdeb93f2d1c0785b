/*
 * Falling object for the rafting minigame. Init sets the Animator's speed to 1 /
 * timeToReachTheGround (2 s gives 0.5) and gives bad objects a random "index" of 1 to 3 on their
 * Spine animator's Animator. After a hit, StartDestroyCorotine destroys the object three real-time
 * seconds later unless it is paused at that moment; FallPause stops its animator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DRARITEC.Audio;
using DRARITEC.DormeNo.Minigames.FallingObjects;
using UnityEngine;


namespace DRARITEC.DormeNo.Minigames.Rafting
{
    public class RaftingFallingObject : BaseFallingObject
    {
        private bool _fallingObjectPaused;
        public override void Init(float timeToReachTheGround)
        {
            base.Init(timeToReachTheGround);
            var rect = GetComponent<RectTransform>();
            Animator animator = GetComponent<Animator>();
            if (animator != null)
                animator.speed = 1f / timeToReachTheGround;

            if (!IsGood)
            {
                var skeletonAnimation = GetComponentInChildren<Spine.Unity.SkeletonAnimator>();
                if (skeletonAnimation != null)
                    skeletonAnimation.GetComponent<Animator>().SetInteger("index", UnityEngine.Random.Range(1, 4));
            }
        }

        public void StartDestroyCorotine()
        {
            StartCoroutine(WaitAndDestroy());
        }

        public void SetObjectPause(bool isPaused)
        {
            _fallingObjectPaused = isPaused;
        }

        public void FallPause()
        {
            Animator animator = GetComponent<Animator>();
            if (animator != null)
                animator.speed = 0;
        }

        private IEnumerator WaitAndDestroy()
        {
            // The real-time wait runs even at Time.timeScale 0; an object paused at this moment is
            // kept, because the check is not repeated.
            yield return new WaitForSecondsRealtime(3);
            if (!_fallingObjectPaused)
            {
                Destroy(gameObject);
            }
        }
    }
}
