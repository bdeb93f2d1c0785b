/*
 * Holds the serializable description of one find-path tile: whether it is locked, its shape, its
 * quarter-turn orientation and an art string, with a reset to defaults and a copy.
 */
using System;
using DataTools.MiscTools;

namespace DRARITEC.DormeNo.Minigames.FindPath
{
    [Serializable]
    public class FindPathElement : CellularElement
    {
        public bool IsStatic;
        
        public FindPathElementType ElementType;
        public FindPathElementRotationType RotationType;

        public string Art;

        public FindPathElement()
        {
            
        }

        /// <summary>
        /// Sets the same defaults as Create, an unlocked empty tile at rotation_0, but assigns
        /// Number directly instead of calling base Create.
        /// </summary>
        public FindPathElement(int number)
        {
            Number = number;
            
            IsStatic = false;
            ElementType = FindPathElementType.empty;
            RotationType = FindPathElementRotationType.rotation_0;
            Art = String.Empty;
        }
        
        public override void Create(int number)
        {
            base.Create(number);

            IsStatic = false;
            ElementType = FindPathElementType.empty;
            RotationType = FindPathElementRotationType.rotation_0;
            Art = String.Empty;
        }
        
        public FindPathElement Clone()
        {
            // Shallow copy; the fields declared here are values or immutable strings, so changing
            // them on the copy leaves this instance unchanged.
            return (FindPathElement) this.MemberwiseClone();
        }
    }
}
