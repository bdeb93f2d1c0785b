// Engine stand-in: Canvas and CanvasGroup as plain data; CanvasGroup flags gate UI raycasts and interaction.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}
