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

        /// <summary>False when an enabled group on t or one of its parents has the flag off.</summary>
        internal static bool Allows(Transform t, System.Func<CanvasGroup, bool> flag)
        {
            for (; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !flag(group)) return false;
            }
            return true;
        }
    }
}
