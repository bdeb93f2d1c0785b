// Stand-in for the Spine runtime's SkeletonAnimator (Spine.Unity): renders nothing; the Animator beside it does the work.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimator : MonoBehaviour
    {
    }
}
