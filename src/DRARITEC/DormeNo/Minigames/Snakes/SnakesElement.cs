/*
 * Serializable level data for one snakes cell: an element type and a snake color, added to the
 * base element's Number.
 */
using System;

namespace DRARITEC.DormeNo.Minigames.Snakes
{
    [Serializable]
    public class SnakesElement : CellularElement
    {
        public SnakesElementType Type;
        public SnakeColor SnakeColor;

        public SnakesElement() { }

        public SnakesElement(int number)
        {
            Number = number;
            SnakeColor = SnakeColor.None;
            Type = SnakesElementType.Empty;
        }

        public SnakesElement Clone()
        {
            return (SnakesElement)this.MemberwiseClone();
        }

        /// <summary>
        /// Like the numbered constructor, this resets the cell to an Empty type with color None
        /// after the base setup.
        /// </summary>
        public override void Create(int number)
        {
            base.Create(number);
            SnakeColor = SnakeColor.None;
            Type = SnakesElementType.Empty;
        }
    }
}
