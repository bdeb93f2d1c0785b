/*
 * Turns pointer input into horizontal moves of the falling-object minigame's player, found once in
 * Awake. Pointer down stores each pointer's world position and drags update it; every frame Update
 * sends the player toward the x of the latest pressed pointer still held, and with no pointers
 * held it stops the player. Move(x) starts a direct move to a given x and locks out all pointer
 * handling until that tween completes.
 */
namespace DRARITEC.DormeNo.Minigames.FallingObjects
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.EventSystems;

    public class UserInput : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        private BaseFallingObjectMinigame _fallingObjectsMinigame;

        /// <summary>
        /// True while a Move(x) tween runs; every handler returns early during it.
        /// </summary>
        private bool _isMovingToConcretePosition;

        private bool _isLastMovingRight;

        /// <summary>
        /// _touchIds keeps press order so its last entry decides the target; _touches maps each id
        /// to its world position.
        /// </summary>
        private List<int> _touchIds = new List<int>();
        private Dictionary<int,Vector2> _touches = new Dictionary<int, Vector2>();

        private void Awake()
        {
            this._fallingObjectsMinigame = UnityEngine.Object.FindObjectOfType<BaseFallingObjectMinigame>();
        }

        /// <summary>
        /// Held pointers are cleared so the player doesn't resume chasing them when the lock ends;
        /// if MoveTo returns null, no lock is set.
        /// </summary>
        public void Move(float x)
        {
            if (_isMovingToConcretePosition)
            {
                return;
            }
            _touches.Clear();
            _touchIds.Clear();
            _fallingObjectsMinigame.StopMovingPlayerObject();
            var tweener = _fallingObjectsMinigame.MoveTo(x);
            if (tweener != null)
            {
                _isMovingToConcretePosition = true;
                tweener.OnComplete(() =>
                {
                    _isMovingToConcretePosition = false;
                });
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (_isMovingToConcretePosition)
            {
                return;
            }
            var pos = Camera.main.ScreenToWorldPoint(eventData.position);
            // A pointer id already held is ignored, since Dictionary.Add would throw on a
            // duplicate key.
            if (_touches.ContainsKey(eventData.pointerId) || _touches.ContainsKey(eventData.pointerId))
            {
                return;
            }
            _touchIds.Add(eventData.pointerId);
            _touches.Add(eventData.pointerId, pos);
            this._fallingObjectsMinigame.StopMovingPlayerObject();

        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (_isMovingToConcretePosition)
            {
                return;
            }
            this._touchIds.Remove(eventData.pointerId);
            this._touches.Remove(eventData.pointerId);
            this._fallingObjectsMinigame.StopMovingPlayerObject();
        }

        private void Update()
        {
            if (_isMovingToConcretePosition)
            {
                return;
            }

            if (_touchIds.Count == 0)
            {
                this._fallingObjectsMinigame.StopMovingPlayerObject();
                return;
            }
            // With ids [0, 2] held the player heads to pointer 2's x; MoveTo is called again every
            // frame.
            var last = _touchIds.Last();
            var pos = _touches[last];

            this._fallingObjectsMinigame.MoveTo(pos.x);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if(_isMovingToConcretePosition)
            {
                return;
            }
            // On a change of direction against this object's position, the current move is stopped
            // so the player can restart toward the new target.
            bool isMovingRight = eventData.position.x > transform.position.x;
            if (isMovingRight != _isLastMovingRight)
            {
                print("Direction changed");
                _isLastMovingRight = isMovingRight;
                _fallingObjectsMinigame.StopMovingPlayerObject();
            }
            var pos = Camera.main.ScreenToWorldPoint(eventData.position);
            // Indexer assignment also adds a pointer that was never registered on press.
            _touches[eventData.pointerId] = pos;
        }
    }
}
