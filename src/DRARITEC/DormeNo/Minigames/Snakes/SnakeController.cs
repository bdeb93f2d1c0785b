/*
 * Tracks one snake's path across the board and keeps the cell graphics in step with it. The ghost
 * reports each committed move through its CurrentCellChange event. The head follows that move and
 * re-raises the event, which lands in UpdateSnakePath. UpdateSnakePath either appends the cell or
 * trims the path back to an earlier visit of it. After every update the head's facing is
 * refreshed, and SnakeFinished reports whether the last path cell is a Finish cell. A RollToStart
 * from the start cell resets the path so that it holds only the start cell.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DRARITEC.DormeNo.Minigames.Snakes
{
    public class SnakeController
    {
        public SnakeColor SnakeColor { get; private set; }
        public SnakesCellController StartCell { get; private set; }
        public SnakesCellController FinishCell { get; private set; }
        public SnakeGhostController SnakeGhost { get; private set; }
        public SnakeHeadController SnakeHead { get; private set; }
        /// <summary>
        /// Ordered cells from the start cell to the head's cell; the last entry decides
        /// SnakeOnFinish.
        /// </summary>
        public List<SnakesCellController> SnakePath { get; private set; }
        
        public bool SnakeOnFinish { get; private set; }
        
        public event Action<SnakesCellController, SnakeController> SnakeHeadCellChange;
        
        /// <summary>
        /// Raised after every path update with whether the snake now ends on a Finish cell, so
        /// listeners see both reaching and leaving the finish.
        /// </summary>
        public event Action<SnakeController, bool> SnakeFinished; 
        
        public SnakeController(SnakeColor color, SnakesCellController start, SnakesCellController finish,
            SnakeGhostController ghost, SnakeHeadController head, List<SnakesCellController> startAdjacmentCells)
        {
            // The list must exist before AddStartCell, since UpdateSnakePath reads and appends to
            // it.
            SnakePath = new List<SnakesCellController>();
            SetData(color, start, finish, ghost, head);
            // Both parts need this back-reference before their own logic runs: the head reads
            // SnakeColor in its Start, and the ghost uses it in its occupancy checks.
            head.AddBodyToHead(this);
            ghost.AddBodyToHead(this);

            // Placing the ghost on the start cell caches its neighbours without raising
            // CurrentCellChange, so the wiring below can follow it.
            ghost.SetHeadData(start);
            // The order of wiring forms the chain ghost, then head, then this controller: a
            // committed ghost move snaps the head onto the cell and then updates the path.
            SnakeGhost.CurrentCellChange += SnakeHead.SnakeGhostOnCurrentCellChange;
            SnakeHead.CurrentCellChange += SnakeHeadOnCurrentCellChange;
            AddStartCell(start);
            start.RollToStart += OnRollToStart;
        }

        private void OnRollToStart()
        {
            // Forcing the ghost to the start cell runs the whole event chain, which already calls
            // UpdateSnakePath. The clear and re-add after it leave the path holding exactly the
            // start cell.
            SnakeGhost.ChangeHeadCell(StartCell, SnakeDirection.LeftToRight, true);
            SnakePath.Clear();
            UpdateSnakePath(StartCell, SnakeDirection.LeftToRight, false);
        }

        private void SnakeHeadOnCurrentCellChange(SnakesCellController snakesCell, SnakeDirection direction)
        {
            UpdateSnakePath(snakesCell, direction);
        }

        /// <summary>
        /// Called while trimming, with currentCell as the cell now at the path end and previousCell
        /// as the one just removed. Both still hold their occupation data here, and that data is
        /// read to pick the segments to switch off.
        /// </summary>
        private void DisableCellViewGraphics(SnakesCellController currentCell, SnakesCellController previousCell)
        {
            var previousDirection = previousCell.GetLastDirectionForColor(SnakeColor).Direction;
            var previousOppDirection = previousDirection.GetOppositeDirection();
            
            var currentDirection = currentCell.GetLastDirectionForColor(SnakeColor).Direction;
            var currentOppDirection = currentDirection.GetOppositeDirection();
            
            previousCell.UpdateGraphics(previousDirection, SnakeColor, false);
            previousCell.UpdateGraphics(previousOppDirection, SnakeColor, false);
            currentCell.UpdateGraphics(currentOppDirection, SnakeColor, false);
            
            // A straight pass, with the same or opposite directions, needs only the straight
            // segments off. A turn also clears the corner piece built from the two directions.
            if (previousDirection == currentDirection || previousDirection == currentOppDirection)
            {
                currentCell.UpdateGraphics(currentOppDirection, SnakeColor, false);
            }
            else
            {
                currentCell.UpdateGraphics(previousOppDirection, SnakeColor, false);
                
                currentCell.UpdateGraphics(previousOppDirection, previousDirection, SnakeColor, false);
            }
        }
        
        /// <summary>
        /// currentCell is the cell just appended, and previousCell is the one before it, or null
        /// for a one-cell path. Start cells keep their own art: they get no segment for their own
        /// direction and no corner piece.
        /// </summary>
        private void EnableCellsViewGraphics(SnakesCellController currentCell, SnakesCellController previousCell)
        {
            if (currentCell == null)
            {
                return;
            }
            var snakeColor = SnakeColor;

            var currentDirection = currentCell.GetLastDirectionForColor(snakeColor).Direction;

            if (currentCell.CellData.Type != SnakesElementType.Start)
            {
                currentCell.UpdateGraphics(currentDirection, snakeColor, true);
            }

            if (previousCell != null)
            {
                var previousDirection = previousCell.GetLastDirectionForColor(snakeColor).Direction;

                // Straight line: the previous cell gets the opposite of its own direction, except
                // a Start cell, which is oriented by the new cell's direction instead. For
                // example, if both directions are LeftToRight, the previous cell gets RightToLeft.
                if (previousDirection == currentDirection || previousDirection == currentDirection.GetOppositeDirection())
                {
                    if (previousCell.CellData.Type != SnakesElementType.Start)
                    {
                        previousCell.UpdateGraphics(previousDirection.GetOppositeDirection(), snakeColor, true);
                    }
                    else
                    {
                        previousCell.UpdateGraphics(currentDirection.GetOppositeDirection(), snakeColor, true);
                    }
                }
                else
                {
                    // Turn: the previous cell gets the opposite of the new direction, plus a
                    // corner made from its own direction and the new one.
                    previousCell.UpdateGraphics(currentDirection.GetOppositeDirection(), snakeColor, true);
                    if (previousCell.CellData.Type != SnakesElementType.Start)
                    {
                        previousCell.UpdateGraphics(previousDirection, currentDirection, snakeColor, true);
                    }
                    
                }
            }
        }

        private void UpdateSnakePath(SnakesCellController snakesCell, SnakeDirection direction, bool fireEvent = true)
        {
            // The occupation is tried on a copy so that the real cell changes only when the move
            // extends the path. Contains relies on the cell type's equality to spot a cell already
            // on the path.
            var clone = snakesCell.Clone();
            clone.AddCellOccupation(direction, this);
            if (!SnakePath.Contains(clone))
            {
                snakesCell.SetCellDataFromClone(clone);
                SnakePath.Add(snakesCell);

                var beforeLastCell = SnakePath.Count >= 2 ? SnakePath[SnakePath.Count - 2] : null;
                EnableCellsViewGraphics(snakesCell, beforeLastCell);
            }
            else
            {
                // Revisiting a cell cuts everything after its last occurrence. For example, with
                // path [A,B,C,D] and B entered again: index 1, 4-1-1 = 2 loose cells [C,D],
                // reversed to [D,C]. D goes first so each removal sees the correct new end, which
                // leaves [A,B].
                var cellIndexInPath = SnakePath.LastIndexOf(clone);

                var countWithoutLooseCell = SnakePath.Count - cellIndexInPath - 1;
       
                var looseCells = SnakePath.GetRange(cellIndexInPath + 1, countWithoutLooseCell);
                looseCells.Reverse();

                foreach (var looseCell in looseCells)
                {
                    SnakePath.RemoveAt(SnakePath.LastIndexOf(looseCell));
                    var beforeLastCell = SnakePath.Count >= 1 ? SnakePath[SnakePath.Count - 1] : null;
                    DisableCellViewGraphics(beforeLastCell, looseCell);
                    // The occupation is cleared only after the graphics step, because that step
                    // still reads it.
                    var directionWithColor = looseCell.RemoveCellOccupation(SnakeColor);
                }
             
            }
            
            SnakeHead.WaitAndUpdateGraphics(SnakePath);
            
            var finalCell = SnakePath[SnakePath.Count - 1];
            SnakeOnFinish = finalCell != null && finalCell.CellData.Type == SnakesElementType.Finish;
            SnakeFinished?.Invoke(this, SnakeOnFinish);
            
        }

        private void AddStartCell(SnakesCellController startCell)
        {
            UpdateSnakePath(startCell, SnakeDirection.LeftToRight, false);
        }

        public void ClearSnake()
        {
            SnakeGhost.DestroyHeadPart();
            SnakeHead.DestroyHeadPart();
        }

        private void SetData(SnakeColor color, SnakesCellController start, SnakesCellController finish, 
            SnakeGhostController ghost, SnakeHeadController head)
        {
            SnakeColor = color;
            StartCell = start;
            FinishCell = finish;
            SnakeGhost = ghost;
            SnakeHead = head;
        }
    }
}
