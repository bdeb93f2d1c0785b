using UnityDI.SceneObjectBinding;

namespace DRARITEC.DormeNo.Minigames
{
    /// <summary>
    /// Common base that the tutorial takes as its controller type.
    /// </summary>
    public class MinigameControllerBase : SceneObject
    {
    }
}
