// Engine stand-in: UI graphics (Image, Text) as plain data; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// A first read of material creates and keeps a new Material, unlike Unity, which returns a
    /// shared default material.
    /// </summary>
    public abstract class Graphic : UIBehaviour
    {
        private Material _material;

        public Color color = Color.white;
        public bool raycastTarget = true;

        public virtual Material material
        {
            get { return _material ?? (_material = new Material()); }
            set { _material = value; }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public Sprite overrideSprite;
        public float fillAmount = 1f;
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }
}
