/*
 * Moves the draggable ghost of a snake head between grid cells from pointer drags and decides
 * which neighbour may be entered. During a drag, Update passes the pointer position to
 * GetHeadPosition. GetHeadPosition picks one axis, asks CanOccupyCell about the neighbour that way
 * and slides the ghost part of the way toward it; reaching _continuousPush commits the move
 * through ChangeHeadCell. When PointerSet reports false, the ghost settles on the current or
 * target cell depending on _discretePush. Every committed move raises CurrentCellChange, and
 * SetHeadData re-caches the new cell's neighbours and their screen positions for all later drag
 * maths.
 */
using DRARITEC.Audio;
using DRARITEC.DormeNo.Minigames.Snakes.Control;
using UnityEngine;

namespace DRARITEC.DormeNo.Minigames.Snakes
{
    public class SnakeGhostController : MonoBehaviour
    {
        private SnakeController _snakeController;
        
        private SnakeHeadInput _snakeHeadInput;
        
        //Настройки
        [SerializeField, Range(0.0f, 1.0f), Header("Насколько нужно отклонить голову НЕ отрывая палец, для попадания в " +
                                                   "след ячейку")] 
        private float _continuousPush = 0.91f;
        
        /// <summary>
        /// Threshold used when PointerSet reports false: above it the ghost lands on TargetCell, at
        /// or below it the ghost snaps back. Because a commit resets _delta to 0, with the default
        /// values only a delta above 0.9 and below 0.91 moves forward here.
        /// </summary>
        [SerializeField, Range(0.0f, 1.0f), Header("Насколько нужно отклонить голову c отрывом пальца, для попадания в" +
                                                   " след ячейку")]
        private float _discretePush = 0.9f;
        /// <summary>
        /// Minimum offset in screen pixels along the dominant axis before a drag counts as a move.
        /// </summary>
        [SerializeField, Range(10, 100), Header("Если веткор движения больше этого значения, то движение будет " +
                                                "зарегестрировано")]
        private float _movementDelta = 30f;
        [SerializeField, Header("Звук, с которым тапают на голову змеи")] 
        private Sound _tapSound = Sound.SnakesTap;


        public SnakeHeadInput SnakeHeadInput => _snakeHeadInput;
        
        /// <summary>
        /// Neighbours of CurrentCell, refreshed by SetHeadData; each is null where the board has no
        /// cell.
        /// </summary>
        private SnakesCellController CellLeft { get; set; }
        private SnakesCellController CellRight { get; set; }
        private SnakesCellController CellTop { get; set; }
        private SnakesCellController CellBottom { get; set; }
        private SnakesCellController CurrentCell { get; set; }
        private SnakesCellController PreviousCell { get; set; }

        /// <summary>
        /// The neighbour the ghost is sliding toward; it is set by GetPositionByDelta and cleared
        /// on every SetHeadData.
        /// </summary>
        private SnakesCellController TargetCell { get; set; }
        
        /// <summary>
        /// Screen positions cached by SetHeadData. A missing neighbour gets Vector3.zero, which is
        /// never used in the delta maths because CanOccupyCell rejects a null cell first.
        /// </summary>
        private Vector3 _cellLeftOnScreen;
        private Vector3 _cellRightOnScreen;
        private Vector3 _cellTopOnScreen;
        private Vector3 _cellDownOnScreen;
        private Vector3 _currentCellOnScreen;
        /// <summary>
        /// Fraction of the way from CurrentCell to TargetCell reached in the last drag frame: 0 at
        /// the cell, 1 at the neighbour.
        /// </summary>
        private float _delta;
        /// <summary>
        /// Sentinel returned when no move is possible; the transform is then left where it is.
        /// </summary>
        private readonly Vector3 _noPosition = new Vector3(-999,-999,-999);
        private bool _isMovementEnabled = true;
        private float _horizontalDot;
        private float _verticalDot;
        private bool _isTutorialEnabled;

        public event System.Action<SnakesCellController, SnakeDirection> CurrentCellChange; 
        private void Start()
        {
            _snakeHeadInput = GetComponent<SnakeHeadInput>();
            _snakeHeadInput.PointerSet += SnakeHeadInputOnPointerSet;
        }

        /// <summary>
        /// With b false the ghost settles onto a cell; with b true only the tap sound plays.
        /// </summary>
        private void SnakeHeadInputOnPointerSet(bool b)
        {
            if (b == false)
            {
                if (_delta <= _discretePush)
                {
                    // Snapping back still raises CurrentCellChange for the same cell, with the
                    // direction from the target back to it.
                    transform.position = CurrentCell.transform.position;
                    ChangeHeadCell(
                        CurrentCell, SnakesExtensions.GetDirectionByCells(TargetCell, CurrentCell));
                    TargetCell = null;
                }
                else
                {
                    // TargetCell is set here, because a delta above zero is only ever produced
                    // together with a GetPositionByDelta call.
                    transform.position = TargetCell.transform.position;
                    ChangeHeadCell(TargetCell, SnakesExtensions.GetDirectionByCells(CurrentCell, TargetCell));
                }
                
            }
            else
            {
                SoundExtensions.Play(_tapSound);
            }
        }

        public void SetMovementState(bool isMovementEnabled)
        {
            _isMovementEnabled = isMovementEnabled;
        }

        public void SetTutorualState(bool isTutorialEnabled)
        {
            _isTutorialEnabled = isTutorialEnabled;
        }

        /// <summary>
        /// In tutorial mode the ghost's own screen position is fed in as if it were the pointer, so
        /// anything that moves the transform goes through the same cell checks and commits.
        /// Otherwise the ghost moves only during an active drag with movement enabled.
        /// </summary>
        private void Update()
        {
            if (_isTutorialEnabled)
            {
				ChangeTransformByMovementOnScreen(Camera.main.WorldToScreenPoint(transform.position));
            }
            else
            {
                if (_snakeHeadInput.IsDragging && _isMovementEnabled)
                {
                    // The z of 10 does not affect the result, because GetHeadPosition uses only
                    // dot products with right and up and the x and y components.
                    var dir = new Vector3(_snakeHeadInput.Movement.x, _snakeHeadInput.Movement.y, 10);
                    ChangeTransformByMovementOnScreen(dir);                    
                }
            }
        }

        private void ChangeTransformByMovementOnScreen(Vector3 moveOnScreen)
        {
            // _delta is itself the out argument, so every write to delta inside GetHeadPosition
            // lands in the field. The reset inside SetHeadData during a commit therefore leaves it
            // at 0.
            Vector3 finalOnScreen = GetHeadPosition(moveOnScreen, out _delta);
        
            Debug.Log("Delta " + _delta);
            if (finalOnScreen != _noPosition)
            {
                transform.position = (finalOnScreen);   
            }
        }

        public void AddBodyToHead(SnakeController snakeController)
        {
            _snakeController = snakeController;
        }

        /// <summary>
        /// The offset from the current cell is reduced to its larger axis (a tie keeps the vertical
        /// one) and dropped if it is under _movementDelta. For example, offset (25, 40) with a
        /// threshold of 30 zeroes the horizontal part and keeps 40, so the top neighbour is tried.
        /// A neighbour is checked only when the dot sign points its way.
        /// </summary>
        private Vector3 GetHeadPosition(Vector3 movementOnScreen, out float delta)
        {
             var vecX = movementOnScreen - _currentCellOnScreen;
             _horizontalDot = Vector3.Dot(vecX, Vector3.right);
             _verticalDot = Vector3.Dot(vecX, Vector3.up);
             
             Debug.Log("horDot " + _horizontalDot);
             Debug.Log("verDot " + _verticalDot);
             
             if (Mathf.Abs(_horizontalDot) > Mathf.Abs(_verticalDot))
             {
                 _verticalDot = 0;
             }
             else
             {
                 _horizontalDot = 0;
             }


             if (Mathf.Abs(_horizontalDot) < _movementDelta)
             {
                 _horizontalDot = 0;
             }

             if (Mathf.Abs(_verticalDot) < _movementDelta)
             {
                 _verticalDot = 0;
             }

             // delta is the pointer's share of the screen distance to the neighbour. For example,
             // with the cell at x 100, the right neighbour at 200 and the pointer at 192, delta is
             // 0.92, which commits with the default 0.91; a pointer at 190 gives 0.9 and only
             // slides the ghost.
             if (_horizontalDot > 0 && CanOccupyCell(CellRight, SnakeDirection.LeftToRight))
             {
                 delta = (movementOnScreen.x - _currentCellOnScreen.x) / (_cellRightOnScreen.x - _currentCellOnScreen.x);
                 return GetPositionByDelta(CurrentCell, CellRight, delta, SnakeDirection.LeftToRight);
             }

             if (_horizontalDot < 0 && CanOccupyCell(CellLeft, SnakeDirection.RightToLeft))
             {
                 delta = (movementOnScreen.x - _currentCellOnScreen.x) / (_cellLeftOnScreen.x - _currentCellOnScreen.x);
                 return GetPositionByDelta(CurrentCell, CellLeft, delta, SnakeDirection.RightToLeft);
             }

             if (_verticalDot > 0 && CanOccupyCell(CellTop, SnakeDirection.BottomToTop))
             {
                 delta = (movementOnScreen.y - _currentCellOnScreen.y) / (_cellTopOnScreen.y - _currentCellOnScreen.y);
                 return GetPositionByDelta(CurrentCell, CellTop, delta, SnakeDirection.BottomToTop);
             }

             if (_verticalDot < 0 && CanOccupyCell(CellBottom, SnakeDirection.TopToBottom))
             {
                 delta = (movementOnScreen.y - _currentCellOnScreen.y) / (_cellDownOnScreen.y - _currentCellOnScreen.y);
                 return GetPositionByDelta(CurrentCell, CellBottom, delta, SnakeDirection.TopToBottom);
             }

             delta = 0;
             return _noPosition;

        }

        /// <summary>
        /// Unity's Vector3.Lerp clamps delta to the range 0 to 1, so overshooting stops at the
        /// neighbour. After a commit the lerped position is still returned, so the ghost sits short
        /// of the new cell until the next frame recomputes from it.
        /// </summary>
        private Vector3 GetPositionByDelta(SnakesCellController curCell, SnakesCellController targetCell, float delta,
            SnakeDirection direction)
        {
            TargetCell = targetCell;
            var posByDelta = Vector3.Lerp(curCell.transform.position, targetCell.transform.position, delta);
            if (delta >= _continuousPush)
            {
                ChangeHeadCell(TargetCell, direction);
            }

            return posByDelta;
        }

        /// <summary>
        /// forceChangePos moves the transform first. The event fires before SetHeadData replaces
        /// the ghost's own cell data.
        /// </summary>
        public void ChangeHeadCell(SnakesCellController finalCell, SnakeDirection direction = SnakeDirection.None,
            bool forceChangePos = false)
        {
            if (forceChangePos)
            {
                transform.position = finalCell.transform.position;
            }
            
            CurrentCellChange?.Invoke(finalCell, direction);
            SetHeadData(finalCell);
        }

        public void SetHeadData(SnakesCellController newCurrentCell)
        {
            _delta = 0;
            _horizontalDot = 0;
            _verticalDot = 0;
            
            // PreviousCell keeps the old cell only when there was one, the new cell has a
            // different Number, and PreviousCell did not already share the current Number;
            // otherwise it is cleared.
            if (CurrentCell != null && 
                (PreviousCell == null || PreviousCell.CellData.Number != CurrentCell.CellData.Number) && 
                newCurrentCell.CellData.Number != CurrentCell.CellData.Number)
            {
                PreviousCell = CurrentCell;
            }
            else
            {
                PreviousCell = null;
            }
            
            CurrentCell = newCurrentCell;
            // The screen positions are taken now, so later drag maths uses the camera view as it
            // is at this moment.
            CellLeft = (SnakesCellController) newCurrentCell.CellLeft;
            CellTop = (SnakesCellController) newCurrentCell.CellTop;
            CellRight = (SnakesCellController) newCurrentCell.CellRight;
            CellBottom = (SnakesCellController) newCurrentCell.CellBottom;

            _cellLeftOnScreen = CellLeft != null
                ? Camera.main.WorldToScreenPoint(CellLeft.transform.position)
                : Vector3.zero;
            _cellRightOnScreen = CellRight != null
                ? Camera.main.WorldToScreenPoint(CellRight.transform.position)
                : Vector3.zero;
            _cellTopOnScreen = CellTop != null
                ? Camera.main.WorldToScreenPoint(CellTop.transform.position)
                : Vector3.zero;
            _cellDownOnScreen = CellBottom != null
                ? Camera.main.WorldToScreenPoint(CellBottom.transform.position)
                : Vector3.zero;

            _currentCellOnScreen = CurrentCell != null
                ? Camera.main.WorldToScreenPoint(CurrentCell.transform.position)
                : Vector3.zero;
            
            TargetCell = null;

        }
        
        /// <summary>
        /// The two flags let the Finish and Bridge exit rules run once. After passing them, the
        /// method calls itself with both flags off to judge the target cell alone.
        /// </summary>
        private bool CanOccupyCell(SnakesCellController cellToOccupy, SnakeDirection direction,
            bool inBridgeCheck = true, bool inFinishCheck = true)
        {
            //меняем картинку глупой команде до проверок, так как эта команда должна меняться при любой попытке движения
            if (cellToOccupy != null && !cellToOccupy.IsCellOccupied && direction != SnakeDirection.None)
            {
                _snakeController.SnakeHead.SetHeadArtDirection(direction);
            }
            
            // A snake on its Finish cell may only step back the way it came, that is, opposite to
            // its last direction there.
            if (CurrentCell.CellData.Type == SnakesElementType.Finish && inFinishCheck)
            {
                var lastDirection = CurrentCell.GetLastDirectionForColor(_snakeController.SnakeColor).Direction;
                var oppSnakeDirection = lastDirection.GetOppositeDirection();
                if (oppSnakeDirection == direction)
                {
                    //рекурсия
                    return CanOccupyCell(cellToOccupy, direction, false, false);
                }
                return false;

            }
            
            // On a bridge the snake may only go straight on or reverse along its last direction.
            // With no stored direction, None and its opposite are compared.
            if (CurrentCell.CellData.Type == SnakesElementType.Bridge && inBridgeCheck)
            {
                var lastHeadDirection = CurrentCell.GetLastDirectionForColor(_snakeController.SnakeColor);
                var lastDirection = lastHeadDirection?.Direction ?? SnakeDirection.None;
                var oppSnakeDirection = lastDirection.GetOppositeDirection();

                if (direction == lastDirection || direction == oppSnakeDirection)
                {
                    //рекурсия
                    return CanOccupyCell(cellToOccupy, direction, false, false);
                }

                return false;

            }

            if (cellToOccupy == null || cellToOccupy.CellData.Type == SnakesElementType.Obstacle)
            {
                return false;
            }

            // An occupied simple cell can be entered only by the same colour, which lets a snake
            // re-enter its own body and have its path trimmed.
            if (cellToOccupy.CellData.Type == SnakesElementType.Simple && cellToOccupy.SnakeControllerInCell != null)
            {
                return cellToOccupy.SnakeControllerInCell.SnakeColor == _snakeController.SnakeColor;
            }

            // Start and Finish cells belong to the one colour set in their cell data.
            if (cellToOccupy.CellData.Type == SnakesElementType.Start || 
                cellToOccupy.CellData.Type == SnakesElementType.Finish)
            {
                return cellToOccupy.CellData.SnakeColor == _snakeController.SnakeColor;
            }
            
            // A bridge has two lanes, so two colours can cross: vertical moves check
            // SnakeControllerInCell, and horizontal moves check SnakeControllerInCellBridge.
            if (cellToOccupy.CellData.Type == SnakesElementType.Bridge)
            {
                if (direction == SnakeDirection.BottomToTop || direction == SnakeDirection.TopToBottom)
                {
                    return cellToOccupy.SnakeControllerInCell == null || 
                           cellToOccupy.SnakeControllerInCell.SnakeColor == _snakeController.SnakeColor;
                }
                if (direction == SnakeDirection.RightToLeft || direction == SnakeDirection.LeftToRight)
                {
                    return cellToOccupy.SnakeControllerInCellBridge == null ||
                           cellToOccupy.SnakeControllerInCellBridge.SnakeColor == _snakeController.SnakeColor;
                }
            }
            
            // Free simple cells and any remaining case are open.
            return true;
        }

        public void DestroyHeadPart()
        {
            Destroy(gameObject);
        }
    }
}
