/*
 * Toggles a reward's premium objects. Awake hides them unless SetRewardPremium has already run,
 * and SetRewardPremium sets the flag and shows them all.
 */
using DRARITEC.Generic.Monads;
using UnityEngine;

namespace DRARITEC.UI
{
    public class RewardController : MonoBehaviour
    {
        [SerializeField]
        private GameObject[] _premiumObjects;

        private bool _premium = false;

        public void SetRewardPremium()
        {
            _premium = true;
            _premiumObjects.ForEach(obj => obj.SetActive(true));
        }

        public void Awake()
        {
            if (!_premium)
            {
                _premiumObjects.ForEach(obj => obj.SetActive(false));
            }
        }
    }
}
