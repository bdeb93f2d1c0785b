/*
 * Narrows the drag step to a single drop target by reading its own data type and overriding
 * IsDropTarget.
 */
namespace DRARITEC.DormeNo.Quest
{
    /// <summary>
    /// A drag step that counts only drops on the object with DropTargetId.
    /// </summary>
    public class DropInteractableStepLogic : DragInteractableStepLogic
    {
        private DropInteractableStep _data;

        public override QuestStepData Data => _data;

        protected override SceneInteractiveObjects InteractiveObjectId => _data.InteractiveObject;

        protected override bool DisableGraphicsAfterInteraction => _data.DisableGraphicsAfterInteraction;

        public override void Init(QuestStepData data)
        {
            _data = data as DropInteractableStep;
        }

        protected override bool IsDropTarget(UserInputInteractiveObject droppedOn)
        {
            // A drop on any other object returns false, and the base handler ignores it, so the
            // step keeps running.
            return droppedOn.InteractiveObjectId == _data.DropTargetId;
        }
    }
}
