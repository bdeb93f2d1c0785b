/*
 * Reuses the press step's hold timer, progress and completion for drag objects. The overrides read
 * this step's data, search only UserInputDragInteractiveObject, and map DragStarted and Released
 * to the base hold handlers.
 */
using System.Collections.Generic;

namespace DRARITEC.DormeNo.Quest
{
    /// <summary>
    /// A press step whose progress grows only while the object is dragged.
    /// </summary>
    public class DragWithProgressStepLogic : PressInteractableStepLogic
    {
        private DragWithProgressStep _data;

        public override QuestStepData Data => _data;

        protected override SceneInteractiveObjects InteractiveObjectId => _data.InteractiveObject;

        protected override float SecondsToComplete => _data.SecondsToDrag;

        protected override bool DisableAfterInteraction => _data.DisableGraphicsAfterInteraction;

        public override void Init(QuestStepData data)
        {
            _data = data as DragWithProgressStep;
        }

        protected override IEnumerable<UserInputReleaseInteractiveObject> FindObjects()
        {
            return UnityEngine.Object.FindObjectsOfType<UserInputDragInteractiveObject>();
        }

        /// <summary>
        /// Starting a drag starts the hold and releasing ends it.
        /// </summary>
        protected override void Watch(UserInputReleaseInteractiveObject interactiveObject, bool watch)
        {
            // The cast holds because FindObjects returns only drag objects.
            var dragObject = (UserInputDragInteractiveObject) interactiveObject;
            dragObject.SetProgressDelegate(() => Progress);
            // Removing both handlers first keeps a repeated Watch(true) from subscribing twice and
            // lets Watch(false) only unsubscribe.
            dragObject.DragStarted -= OnHoldStarted;
            dragObject.Released -= OnHoldEnded;
            if (watch)
            {
                dragObject.DragStarted += OnHoldStarted;
                dragObject.Released += OnHoldEnded;
            }
        }
    }
}
