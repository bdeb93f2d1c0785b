/*
 * Raises OnCompleteAnimation when its private CompleteAnimation runs; RewardWindow subscribes its
 * Close to this event.
 */
using System;
using UnityEngine;

namespace DRARITEC.UI
{
    public class RewardContentAnimationProxy : MonoBehaviour
    {
        public event Action OnCompleteAnimation;

        private void CompleteAnimation()
        {
            if (this.OnCompleteAnimation != null)
                this.OnCompleteAnimation();
        }
    }
}
