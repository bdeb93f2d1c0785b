/*
 * Moves an object to a point with its NavMeshAgent and raises TargetReached when the watched
 * remaining distance comes back to zero after a move starts.
 */
using System;
using UniRx;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UnityEngine.AI;
using UnityUi;

namespace DRARITEC.Interactivity.Character
{
    public class NavmeshMovingObject : SceneObject
    {
        private IDisposable _subscription;
        private bool _isStarted;

        public event Action TargetReached;
        
        public NavMeshAgent NawMeshAgent { get; private set; }

        public override void Awake()
        {
            base.Awake();
            NawMeshAgent = gameObject.GetComponent<NavMeshAgent>();
        }

        public void MoveToPosition(Transform newPositionTransform)
        {
            MoveToPosition(newPositionTransform.position);
        }

        public void MoveToPosition(Vector3 position)
        {
            NawMeshAgent.SetDestination(position);

            if (_subscription != null) _subscription.Dispose();
            _isStarted = false;

            // A disabled or inactive agent reads as distance 0. Each call disposes the previous
            // subscription before storing the new one, which is disposed on arrival.
            _subscription = NawMeshAgent.ObserveEveryValueChanged(v => NawMeshAgent.isActiveAndEnabled ? v.remainingDistance : 0f)
                .Subscribe(dist =>
                {
                    if (dist != 0) return;

                    // ObserveEveryValueChanged emits the starting value and then only changes. So
                    // the first zero reading, such as the one right after SetDestination, only
                    // arms the flag, and the next zero after the distance has risen counts as
                    // arrival.
                    if (_isStarted) OnTargetReached();
                    else _isStarted = true;
                });
        }

        private void OnTargetReached()
        {
            // Arrival disposes the watcher, turns the object to face Vector3.back and resets the
            // flag before notifying, so a handler can start a new move.
            _subscription.Dispose();
            transform.rotation = Quaternion.LookRotation(Vector3.back);
            _isStarted = false;

            if (TargetReached != null) TargetReached.Invoke();
        }
    }
}
