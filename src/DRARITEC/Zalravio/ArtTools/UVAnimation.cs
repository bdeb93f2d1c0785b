/*
 * Shows one cell of a sprite-sheet grid on the renderer's material, choosing the cell from a value
 * read off another transform, by default its local x position. Start shrinks the texture scale to
 * one cell and records the current offset. Update turns the scaled value into a cell index, maps
 * it to a row and column offset, and writes it only when the cell changes. Subclasses can supply a
 * different value through GetValue.
 */
using UnityEngine;

namespace DRARITEC.Zalravio.ArtTools
{
    public class UVAnimation : MonoBehaviour
    {
        [SerializeField]
        private int _gridWidth = 4;
        [SerializeField]
        private int _gridHeight = 4;
        [SerializeField]
        protected Transform _animatedNode;
        [SerializeField]
        private float _posXScale = -100;   // Смещение в юнитах запускает на которое сдвигается анимация
        [SerializeField]
        private int _indexOffset;          // Индекс старта
        [SerializeField]
        private string _texture = "_MainTex";

        private Vector2 _cellSize;
        private Material _material;
        private Vector2 _prevOffset;

        public void Start()
        {
            if (_animatedNode == null)
            {
                Debug.LogError("Animated node not set!", this);
                return;
            }

            // With the default 4 by 4 grid, each cell is 0.25 by 0.25 in UV space.
            _cellSize = new Vector2(1.0f / _gridWidth, 1.0f / _gridHeight);

            _material = GetComponent<Renderer>().material;
            _material.SetTextureScale(_texture, _cellSize);
            _prevOffset = _material.GetTextureOffset(_texture);
        }

        public void Update()
        {
            if (_animatedNode == null)
            {
                return;
            }

            float value = GetValue() * _posXScale;
            // Adding 0.5 before the cast rounds to the nearest cell for non-negative sums, since
            // the cast truncates toward zero. With _posXScale −100 and a node x of −0.03, the
            // value is 3 and the cell index is 3.
            int cellIndex = (int)(_indexOffset + value + 0.5f);
            Vector2 offset = GetCellOffset(cellIndex);

            // Если позиция изменилась хотя бы на половину ячейки
            if (offset.x - _prevOffset.x > _cellSize.x / 2 ||
                offset.x - _prevOffset.x < -_cellSize.x / 2 ||
                offset.y - _prevOffset.y > _cellSize.y / 2 ||
                offset.y - _prevOffset.y < -_cellSize.y / 2)
            {
                // Skipping unchanged offsets avoids setting the material every frame, and any real
                // cell change moves the offset by a full cell in one axis, well past the half-cell
                // threshold.
                _material.SetTextureOffset(_texture, offset);
                _prevOffset = offset;
            }
        }

        protected virtual float GetValue()
        {
            return _animatedNode.transform.localPosition.x;
        }

        private Vector2 GetCellOffset(int cellIndex)
        {
            // Cells run left to right, then on to the next row: index 5 in a 4-wide grid is row 1,
            // column 1, offset (0.25, 0.25), and index 16 gives row 4, a y offset of 1.0.
            int row = cellIndex / _gridWidth;
            int col = cellIndex - row * _gridWidth;
            return new Vector2(col * _cellSize.x, row * _cellSize.y);
        }
    }
}
