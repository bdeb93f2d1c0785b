/*
 * Holds one grid cell of the snakes board: its copied level data, the snakes passing through it
 * and the path graphics drawn on it. AddCellOccupation and RemoveCellOccupation keep
 * _snakeDirectionsStack, _dirs and the snake references in step. A bridge cell carries one
 * vertical pass, whose snake is in SnakeControllerInCell, and one horizontal pass, whose snake is
 * in SnakeControllerInCellBridge; any other cell carries one pass. Clone and SetCellDataFromClone
 * let callers save and restore occupation, and tapping a Start cell raises RollToStart.
 */
using System;
using System.Collections.Generic;
using DRARITEC.Generic.Extensions;
using DRARITEC.DormeNo.Minigames.Snakes;
using DRARITEC.DormeNo.Minigames.Snakes.View;
using UnityEngine;

namespace DRARITEC.DormeNo.Minigames.Snakes
{
    public class SnakesCellController : CellularGameCell
    {
        private SnakesCellView _cellView;
        /// <summary>
        /// Entries are kept in the order snakes entered; removal takes the most recent entry of a
        /// color.
        /// </summary>
        private List<SnakeDirectionWithColor> _snakeDirectionsStack = new List<SnakeDirectionWithColor>();
        /// <summary>
        /// Mirrors the directions in _snakeDirectionsStack; every add and remove in this class
        /// touches both.
        /// </summary>
        private readonly List<SnakeDirection> _dirs = new List<SnakeDirection>();

        public SnakesElement CellData { get; private set; }
        public SnakeController SnakeControllerInCell { get; private set; }
        public SnakeController SnakeControllerInCellBridge { get; private set; }
        public bool IsCellOccupied => SnakeControllerInCell != null;
        public bool IsCellOccupiedBridge => SnakeControllerInCellBridge != null;

        public List<SnakeDirectionWithColor> SnakeDirections => _snakeDirectionsStack;

        /// <summary>
        /// Shallow copy: the copy gets its own direction list, but shares the list entries and
        /// snake references with this cell.
        /// </summary>
        public SnakesCellController Clone()
        {
            var clone = (SnakesCellController) MemberwiseClone();
            clone._snakeDirectionsStack = new List<SnakeDirectionWithColor>(_snakeDirectionsStack);
            return clone;
        }

        public event Action RollToStart;

        /// <summary>
        /// Stores a copy of the element, so later edits to CellData leave the level's own element
        /// unchanged. The data must be a SnakesElement. Note the argument order: y comes before x.
        /// </summary>
        public override void SetCellData(CellularElement data, int yPos, int xPos)
        {
            var snakesCellData = data as SnakesElement;
            CellData = snakesCellData.Clone();
            Xpos = xPos;
            Ypos = yPos;
        }

        #region Occupation
        public void AddCellOccupation(SnakeDirection dir, SnakeController snakeController)
        {
            SnakeDirectionWithColor directionInfo = new SnakeDirectionWithColor()
            {
                Direction = dir,
                Color = snakeController.SnakeColor
            };

            // Capacity check: a bridge accepts at most two entries and any other cell at most one;
            // a full cell ignores the call.
            if (CellData.Type == SnakesElementType.Bridge)
            {
                if (_snakeDirectionsStack.Count == 2) return;
            }
            else
            {
                if (_snakeDirectionsStack.Count == 1) return;
            }
            List<SnakeDirection> dirs = new List<SnakeDirection>();
            dirs.Clear();
            foreach (var snakeDirectionWithColor in _snakeDirectionsStack)
            {
                dirs.Add(snakeDirectionWithColor.Direction);
            }
            // A direction is refused if the cell already holds it or its opposite. For example,
            // after TopToBottom, BottomToTop is ignored, while LeftToRight is accepted into the
            // bridge slot.
            if(CellData.Type == SnakesElementType.Bridge)
            {
                if(dir == SnakeDirection.BottomToTop || dir == SnakeDirection.TopToBottom)
                {
                    if (!dirs.Contains(dir) && !dirs.Contains(dir.GetOppositeDirection()))
                    {
                        _snakeDirectionsStack.Add(directionInfo);
                        _dirs.Add(directionInfo.Direction);
                        SnakeControllerInCell = snakeController;
                    }
                }

                if(dir == SnakeDirection.LeftToRight || dir == SnakeDirection.RightToLeft)
                {
                    if (!dirs.Contains(dir) && !dirs.Contains(dir.GetOppositeDirection()))
                    {
                        _snakeDirectionsStack.Add(directionInfo);
                        _dirs.Add(directionInfo.Direction);
                        SnakeControllerInCellBridge = snakeController;
                    }
                }
            }
            else
            {
                if (!dirs.Contains(dir) && !dirs.Contains(dir.GetOppositeDirection()))
                {
                    _snakeDirectionsStack.Add(directionInfo);
                    _dirs.Add(directionInfo.Direction);
                }
                // On a plain cell the snake reference is set even when the direction check refused
                // the entry.
                SnakeControllerInCell = snakeController;
            }
        }
          
        /// <summary>
        /// Expects the cell to hold an entry of this color. On a bridge, the axis of the removed
        /// entry decides which snake reference is cleared; on other cells SnakeControllerInCell is
        /// cleared.
        /// </summary>
        public SnakeDirectionWithColor RemoveCellOccupation(SnakeColor color)
        {
            SnakeDirectionWithColor dirToRemove = GetLastDirectionForColor(color);

            if (CellData.Type == SnakesElementType.Bridge)
            {
                if (dirToRemove.Direction == SnakeDirection.BottomToTop || dirToRemove.Direction == SnakeDirection.TopToBottom)
                {
                    SnakeControllerInCell = null;
                }
                if (dirToRemove.Direction == SnakeDirection.LeftToRight || dirToRemove.Direction == SnakeDirection.RightToLeft)
                {
                    SnakeControllerInCellBridge = null;
                }
            }
            else
            {
                SnakeControllerInCell = null;
            }
            _snakeDirectionsStack.Remove(dirToRemove);
            _dirs.Remove(dirToRemove.Direction);
            return dirToRemove;
            
        }

        /// <summary>
        /// Returns the most recently added entry of the color, or null when the cell is empty or
        /// holds no entry of that color.
        /// </summary>
        public SnakeDirectionWithColor GetLastDirectionForColor(SnakeColor color)
        {
            if (_snakeDirectionsStack.IsEmpty()) return null;
            SnakeDirectionWithColor result = _snakeDirectionsStack.FindLast(x => x.Color == color);
            return result;
        }
        #endregion

        public void UpdateGraphics(SnakeDirection dir, SnakeColor color, bool isEnable)
        {
            _cellView.UpdatePathInCell(dir, color, isEnable, CellData.Type);
        }

        public void UpdateGraphics(SnakeDirection curCellDir, SnakeDirection prevCellDir, SnakeColor color, bool isEnable)
        {
            _cellView.UpdatePathInCell(curCellDir, prevCellDir, color, isEnable);
        }

        /// <summary>
        /// The clone's direction list becomes this cell's list itself, so a later change made
        /// through either cell shows up in both.
        /// </summary>
        public void SetCellDataFromClone(SnakesCellController clone)
        {
            SnakeControllerInCell = clone.SnakeControllerInCell;
            SnakeControllerInCellBridge = clone.SnakeControllerInCellBridge;
            _snakeDirectionsStack = clone.SnakeDirections;
        }
        
        /// <summary>
        /// The view is needed by the graphics methods and by Start.
        /// </summary>
        protected override void Awake()
        {
            _cellView = GetComponent<SnakesCellView>();

            if(_cellView == null)
            {
                Debug.LogError("Can't find SnakeCellView");
            }
        }
        
        /// <summary>
        /// Draws the base graphics from CellData, so SetCellData must have run first; LoadLevel
        /// calls it right after Instantiate, before Start runs.
        /// </summary>
        protected virtual void Start()
        {
            base.Start();
            _cellView.EnableBaseGraphics(CellData.Type, CellData.SnakeColor);
        }

        protected override void OnCellTap()
        {
            if (CellData.Type == SnakesElementType.Start)
            {
                RollToStart?.Invoke();
            }
        }

        public void SetFruitVisible(bool isVisible)
        {
            _cellView.SetFruitVisible(isVisible);
        }
        
        /// <summary>
        /// Two cells are equal when they share CellData, position and both occupancy flags; the
        /// direction lists and the snake references themselves are not compared.
        /// </summary>
        public override bool Equals(object other)
        {
            var o = (SnakesCellController)other;
            return o != null && CellData == o.CellData &&
                   IsCellOccupied == o.IsCellOccupied &&
                   IsCellOccupiedBridge == o.IsCellOccupiedBridge &&
                   Xpos == o.Xpos &&
                   Ypos == o.Ypos;
        }
    }
}
