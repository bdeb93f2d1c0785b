using UnityEngine;

namespace DRARITEC.DormeNo.Quest
{
    /// <summary>
    /// Data for a step that walks the object with the id over the NavMesh to TargetPosition and
    /// completes on arrival.
    /// </summary>
    public class MoveNavmeshObjectStep : QuestStepData
    {
        public SceneInteractiveObjects ObjectToMove;
        public Vector3 TargetPosition;
    }
}
