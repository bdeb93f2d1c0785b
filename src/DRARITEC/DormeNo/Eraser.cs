/*
 * Runs a minigame in which holding the mouse button over a dust area erases it cell by cell. The
 * area is split into rows and columns, and Grid marks which cells still show dust. The first touch
 * on a visible cell clears it and spawns an eraser sprite at that cell's centre. The game finishes
 * once the share of visible cells drops below the threshold. The component also runs in the
 * editor, where bounds are refreshed for gizmos and the base Awake is skipped.
 */
using System.Linq;
using DRARITEC.Unity.Extensions;
using UnityDI;
using UnityEngine;

namespace DRARITEC.DormeNo
{
    [ExecuteInEditMode]
    public class Eraser : MinigameBase
    {
        [SerializeField] private RectTransform _canvasTransform;
        [SerializeField] private SpriteRenderer _eraserPrefab;
        [SerializeField] private RectTransform _dustSprite;
        /// <summary>
        /// The fraction of the starting cells that must be erased; 0.7 means finishing when under
        /// 30% remain.
        /// </summary>
        [SerializeField] private float _completeValueNorm = 0.7f;
        [SerializeField] private int _rowsCount = 3;
        [SerializeField] private int _columnsCount = 3;

        /// <summary>
        /// Indexed as cellY + RowsCount * cellX, so it needs at least rows × columns entries; true
        /// means dust is still visible.
        /// </summary>
        public bool[] Grid = new bool[4];
        /// <summary>
        /// The margin kept on each side of the dust area when placing spawned sprites.
        /// </summary>
        public Vector2 ErazeSpriteSize = Vector2.one;

        private Bounds _dustBounds;

        public Bounds DustBounds
        {
            get
            {
                return _dustBounds;
            }
        }

        public int RowsCount
        {
            get
            {
                return _rowsCount;
            }
        }

        public int ColumnsCount
        {
            get
            {
                return _columnsCount;
            }
        }
        

        /// <summary>
        /// Zero means the visible cells have not been counted yet; the count is taken on the first
        /// erase.
        /// </summary>
        private int _startActiveCells;

        bool _done;
        
        public override void Awake()
        {
            // The base Awake runs only in play mode, since the component also runs in the editor.
            if (Application.isPlaying)
                base.Awake();
            
        }

        public void Start()
        {
            _startActiveCells = 0;
            _done = false;
        }

        private void Update()
        {
            // Recomputed every frame so that changes to the canvas scale are picked up.
            _dustBounds = CalculateBounds();

            if (!Input.GetMouseButton(0))
                return;

            var mPosition = Input.mousePosition;

            // Converts the bounds corners to screen pixels so they can be compared with the mouse
            // position.
            var maxPoint = Camera.main.WorldToScreenPoint(_dustBounds.max);
            var minPoint = Camera.main.WorldToScreenPoint(_dustBounds.min);

            var leftLimit = minPoint.x + _eraserPrefab.bounds.extents.x / 2;
            var rightLimit = maxPoint.x - _eraserPrefab.bounds.extents.x / 2;
            var bottomLimit = minPoint.y + _eraserPrefab.bounds.extents.y / 2;
            var topLimit = maxPoint.y - _eraserPrefab.bounds.extents.y / 2;

            var posX = Mathf.Clamp(mPosition.x, leftLimit, rightLimit);
            var posY = Mathf.Clamp(mPosition.y, bottomLimit, topLimit);

            // Normalizes the clamped position to the range 0 to 1 within the limits.
            var mPositionDeltaNormX = (posX - leftLimit) / (rightLimit - leftLimit);
            var mPositionDeltaNormY = (posY - bottomLimit) / (topLimit - bottomLimit);

            // Scaled by the count and capped at the last index, so each row or column covers an
            // equal share; for 3 columns positions 0..0.33 give 0, 0.33..0.66 give 1 and the rest 2.
            var cellX = Mathf.Min((int)(mPositionDeltaNormX * ColumnsCount), ColumnsCount - 1);
            var cellY = Mathf.Min((int)(mPositionDeltaNormY * RowsCount), RowsCount - 1);
            // With 3 rows, cellX 2 and cellY 1 give index 1 + 3 × 2 = 7.
            var cellIndex = cellY + RowsCount * cellX;

            var visible = Grid[cellIndex];

            if (visible)
            {
                if (_startActiveCells == 0)
                    _startActiveCells = Grid.Count(b => b == true);

                var currentActive = Grid.Count(b => b == true) ;

                // With 9 starting cells, the threshold is 0.3; the count is taken before this cell
                // is cleared, so the game finishes on touching a visible cell while 2 or fewer
                // remain.
                if (currentActive / (float)_startActiveCells < 1 - _completeValueNorm)
                {
                    Finished();
                }

                Grid[cellIndex] = false;

                // Each cell's size is the area minus the margin on both sides, divided by the cell
                // count; the sprite goes at the cell's centre, offset by the margin.
                var cellWidth = (DustBounds.size.x - ErazeSpriteSize.x * 2) / _columnsCount;
                var cellHeingt = (DustBounds.size.y - ErazeSpriteSize.y * 2) / _rowsCount;
                var cellPosition = DustBounds.min + (Vector3)ErazeSpriteSize + new Vector3(cellX * cellWidth + cellWidth / 2, cellY * cellHeingt + cellHeingt / 2);
                var dust = Instantiate(_eraserPrefab.gameObject, new Vector3(cellPosition.x, cellPosition.y, -0.97f), Quaternion.identity);
                dust.transform.position.SetZ(-0.97f);
            }
        }

        void Finished()
        {
            Done();
        }

        public override void Done()
        {
            // Makes sure base.Done runs only once.
            if (!_done)
            {
                _done = true;
                base.Done();
            }
        }

        public void OnDrawGizmosSelected()
        {
            if (Application.isPlaying)
                return;

            // Refreshes the bounds in the editor only.
            _dustBounds = CalculateBounds();
        }

        private Bounds CalculateBounds()
        {
            var width = _dustSprite.rect.width * _canvasTransform.localScale.x;
            var heigth = _dustSprite.rect.height * _canvasTransform.localScale.x;

            // The box has its minimum corner at the origin, uses the canvas x scale for both width
            // and height, and is centred at z 1.
            return new Bounds(new Vector3(width / 2, heigth / 2, 1), new Vector3(width, heigth, 1));
        }
    }
}
