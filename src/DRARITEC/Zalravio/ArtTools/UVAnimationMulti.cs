/*
 * Lets the sprite-sheet cell be driven by any single translate, rotate or scale component of the
 * animated node instead of only its local x position. It does this by overriding GetValue with a
 * switch on the chosen attribute.
 */
using UnityEngine;

namespace DRARITEC.Zalravio.ArtTools
{
    class UVAnimationMulti : UVAnimation
    {
        public enum AnimatedAttribute
        {
            TranslateX,
            TranslateY,
            TranslateZ,
            RotateX,
            RotateY,
            RotateZ,
            ScaleX,
            ScaleY,
            ScaleZ
        }

        [SerializeField]
        AnimatedAttribute _attribute;

        protected override float GetValue()
        {
            switch (_attribute)
            {
                case AnimatedAttribute.TranslateX: return _animatedNode.transform.localPosition.x;
                case AnimatedAttribute.TranslateY: return _animatedNode.transform.localPosition.y;
                case AnimatedAttribute.TranslateZ: return _animatedNode.transform.localPosition.z;

                // Rotation values are Euler angles in degrees, from 0 to 360, so _posXScale needs
                // a different magnitude than for positions; with the default −100, a rotation of
                // 90 degrees gives −9000.
                case AnimatedAttribute.RotateX: return _animatedNode.transform.localRotation.eulerAngles.x;
                case AnimatedAttribute.RotateY: return _animatedNode.transform.localRotation.eulerAngles.y;
                case AnimatedAttribute.RotateZ: return _animatedNode.transform.localRotation.eulerAngles.z;

                case AnimatedAttribute.ScaleX: return _animatedNode.transform.localScale.x;
                case AnimatedAttribute.ScaleY: return _animatedNode.transform.localScale.y;
                case AnimatedAttribute.ScaleZ: return _animatedNode.transform.localScale.z;

                // Only reached for a value outside the declared attributes, and then behaves like
                // TranslateX.
                default: return _animatedNode.transform.localPosition.x;
            }
        }
    }
}
