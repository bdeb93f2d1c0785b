/*
 * A base for falling objects: subclasses override Init with the time it takes to reach the ground,
 * and listeners hear about each destruction.
 */
using DRARITEC.Extensions.DOTween;
using UnityEngine;

namespace DRARITEC.DormeNo.Minigames.FallingObjects
{
    public class BaseFallingObject : MonoBehaviour
    {
        public event System.Action<BaseFallingObject> Destroying;
        public bool IsGood;
        [SerializeField] GameObject _movingPart;

        public GameObject MovingPart => _movingPart;

        public virtual void Init(float timeToReachTheGround)
        {
        }

        protected virtual void OnDestroy()
        {
            // Subscribers get the object while it is being destroyed.
            Destroying?.Invoke(this);
            Destroy(gameObject);
        }
    }
}
