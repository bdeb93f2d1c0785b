/*
 * Returns a dragged object to where it started when it is dropped anywhere but the ground, and
 * switches on a separate water collider when dragging starts.
 */
using UnityEngine;

namespace Assets.Scripts.View
{
    public class DraggableWater : MonoBehaviour
    {
        [SerializeField]
        private Collider _waterCollider;

        private Vector3 _initialPosition;
        public void Awake() {
            _initialPosition = transform.position;
            var dragInteractiveObject = GetComponent<DRARITEC.DormeNo.UserInputDragInteractiveObject>();
            dragInteractiveObject.DragStarted += o => { _waterCollider.enabled = true; };
            dragInteractiveObject.Dropped += OnDropped;
        }

        private void OnDropped(DRARITEC.DormeNo.UserInputInteractiveObject droppedObject, DRARITEC.DormeNo.UserInputInteractiveObject droppedOn) {
            if (droppedOn.InteractiveObjectId != DRARITEC.DormeNo.SceneInteractiveObjects.Ground) {
                transform.position = _initialPosition;
                // Disable must come first: Enable returns early while the object is still enabled,
                // so this pair re-runs the show step for its UI helpers.
                droppedObject.Disable();
                droppedObject.Enable();    
            }
        }
    }
}
