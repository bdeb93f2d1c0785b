using UnityEngine;

namespace DRARITEC.DormeNo.Minigames
{
    /// <summary>
    /// An AnimationCurve kept as an asset so several components can share it.
    /// </summary>
    [CreateAssetMenu(menuName = "DB/StorableAnimationCurve")]
    public class StorableAnimationCurve : ScriptableObject
    {
        public AnimationCurve Curve;
    }
}
