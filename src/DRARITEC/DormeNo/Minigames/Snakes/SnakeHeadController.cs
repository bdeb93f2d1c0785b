/*
 * Visible snake head that follows the ghost's committed moves and turns its art to face the
 * snake's last step. The ghost's CurrentCellChange lands in SnakeGhostOnCurrentCellChange. That
 * method snaps the head onto the cell and passes the event on to the SnakeController, whose path
 * update then calls back into WaitAndUpdateGraphics. AddBodyToHead must run before Start, because
 * Start tints the view with the controller's colour.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DRARITEC.Generic.Extensions.ListExtensions;
using DRARITEC.DormeNo.Minigames.Snakes.View;
using UnityEngine;
using Random = UnityEngine.Random;

namespace DRARITEC.DormeNo.Minigames.Snakes
{
    public class SnakeHeadController : MonoBehaviour
    {
        private SnakeController _snakeController;

        private SnakeHeadView _snakeHeadView;

        [SerializeField] private Animator _headAnimator;
        public event Action<SnakesCellController, SnakeDirection> CurrentCellChange;

        private void Start()
        {
            _snakeHeadView = GetComponent<SnakeHeadView>();
            if (_snakeHeadView == null)
            {
                Debug.LogError("Don't have SnakeHeadView");
                return;
            }
            _snakeHeadView.SetHeadColor(_snakeController.SnakeColor);
        }

        public void AddBodyToHead(SnakeController controller)
        {
            _snakeController = controller;
        }

        public void SnakeGhostOnCurrentCellChange(
            SnakesCellController snakesCellController, SnakeDirection snakeDirection)
        {
            transform.position = snakesCellController.transform.position;
            CurrentCellChange?.Invoke(snakesCellController, snakeDirection);
        }

        /// <summary>
        /// The facing comes from the last step, the direction from the before-last cell to the last
        /// one. A one-cell path uses the direction stored on that cell for this colour; without a
        /// stored direction, nothing changes.
        /// </summary>
        public void WaitAndUpdateGraphics(List<SnakesCellController> path)
        {
            if (path.IsEmpty())
            {
                return;
            }

            var lastCell = path[path.Count - 1];
            var beforeLastCell = path.Count >= 2 ? path[path.Count - 2] : null;
            var fromStartRotationForFirstCell = SnakeDirection.None;
            if (beforeLastCell != null)
            {
                fromStartRotationForFirstCell = SnakesExtensions.GetDirectionByCells(beforeLastCell, lastCell);
                Debug.Log("Dir " + fromStartRotationForFirstCell);
            }
            else
            {
                var directionData = lastCell.GetLastDirectionForColor(_snakeController.SnakeColor);
                if (directionData != null)
                {
                    fromStartRotationForFirstCell = directionData.Direction;
                }
            }
            
            // The facing is applied at the end of the frame, and a None direction is skipped
            // there.
            StartCoroutine(WaitAndSetHeadArtDirection(fromStartRotationForFirstCell));

        }
        
        public void SetHeadArtDirection(SnakeDirection direction)
        {
            if (direction == SnakeDirection.None) return;
            
            // The view takes only a flag, so every direction other than LeftToRight, including the
            // vertical ones, gives the same facing.
            _snakeHeadView.ChangeHeadDirection(direction == SnakeDirection.LeftToRight);
        }

        private IEnumerator WaitAndSetHeadArtDirection(SnakeDirection direction)
        {
            yield return new WaitForEndOfFrame();

            if (direction != SnakeDirection.None)
            {
                _snakeHeadView.ChangeHeadDirection(direction == SnakeDirection.LeftToRight);
            }
        }

        /// <summary>
        /// The Animator bool "Eat" is set at the end of the frame, not immediately.
        /// </summary>
        public void SetEatAnimation(bool isEnable)
        {
            StartCoroutine(WaitFrameAndStartEat(isEnable));
        }

        private IEnumerator WaitFrameAndStartEat(bool isEnable)
        {
            yield return new WaitForEndOfFrame();
            _headAnimator.SetBool("Eat", isEnable);
            
        }

        public void DestroyHeadPart()
        {
            Destroy(gameObject);
        }
    }
}
