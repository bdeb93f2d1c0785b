/*
 * Turns EventSystem pointer callbacks into game input: each press or drag start is physics-raycast
 * from the camera to find a UserInputInteractiveObject, and hits are reported through the Object*
 * events while other input goes to the press, release and drag events. _isHoldingWorldObject and
 * _currentlySelectedInteractiveObject carry the held object between callbacks. The handlers rely
 * on the EventSystem order of pointer down, begin drag, drag, pointer up and end drag, with
 * OnEndDrag picking the drop target and clearing the selection. Objects marked IsBlockingMovements
 * keep their press and drag from reaching the general events.
 */
using System;
using System.Linq;
using DRARITEC.DormeNo;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UnityEngine.EventSystems;

namespace DRARITEC.UserInput
{
    public class TouchGameInput : SceneObject, IGameUiInput, IObjectsInteractionInupt,
        IPointerDownHandler, IPointerUpHandler, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        public event Action<Vector2, Vector2> OnDrag;
        public event Action<Vector2> OnPressDown;
        public event Action<Vector2> OnPressUp;
        public event Action<Vector2> OnSingleTap;
        public event Action<float> OnZoom;
        public event Action<UserInputInteractiveObject> ObjectPress;
        public event Action<UserInputDragInteractiveObject> ObjectDragStarted;
        public event Action<UserInputInteractiveObject> ObjectRelease;
        public event Action<UserInputDragInteractiveObject, Vector2, bool> ObjectDragged;
        public event Action<UserInputDragInteractiveObject, UserInputInteractiveObject> ObjectDropped;
        public event Action<UserInputInteractiveObject> ObjectPointerExit;

        /// <summary>
        /// True from a press or drag start on an interactive object until release, end of drag or
        /// the pointer leaving a dragged object; while it is set, new presses are ignored.
        /// </summary>
        private bool _isHoldingWorldObject;

        private UserInputInteractiveObject _currentlySelectedInteractiveObject;

        [Dependency]
        public Camera Camera { get; set; }

        public void OnPointerDown(PointerEventData eventData)
        {
            // A second press while an object is held is dropped entirely, including OnPressDown.
            if (_isHoldingWorldObject)
            {
                return;
            }

            if (!Camera)
            {
                return;
            }

            var ray = Camera.ScreenPointToRay(eventData.position);
            RaycastHit hit;
            // Only the nearest collider is checked; if it lacks UserInputInteractiveObject the
            // press falls through to OnPressDown.
            if (Physics.Raycast(ray, out hit))
            {
                var intObject = hit.collider.GetComponent<UserInputInteractiveObject>();
                if (intObject != null)
                {
                    _isHoldingWorldObject = true;
                    _currentlySelectedInteractiveObject = intObject;
                    if (ObjectPress != null) ObjectPress(intObject);
                    if (intObject.IsBlockingMovements) return;
                }
            }

            if (OnPressDown != null)
            {
                OnPressDown(eventData.position);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // ObjectRelease fires for the selection on every release, whether or not a drag
            // follows.
            if (_currentlySelectedInteractiveObject != null)
            {
                if (ObjectRelease != null)
                    ObjectRelease(_currentlySelectedInteractiveObject);
            }

            // The selection is kept here during a drag so OnEndDrag can drop it and clear it.
            if (!eventData.dragging) _currentlySelectedInteractiveObject = null;
            _isHoldingWorldObject = false;

            if (OnPressUp != null)
                OnPressUp(eventData.position);
        }

        public void SetInputEnabled(bool toTrue)
        {
        }

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            if (_isHoldingWorldObject)
            {
                // Only drag objects are tracked here; for any other held object just the
                // IsBlockingMovements check below applies.
                var obj = _currentlySelectedInteractiveObject as UserInputDragInteractiveObject;
                if (obj != null)
                {
                    if (ObjectDragged != null)
                        ObjectDragged(_currentlySelectedInteractiveObject as UserInputDragInteractiveObject, eventData.position, eventData.dragging);

                    Ray ray = Camera.ScreenPointToRay(eventData.position);
                    RaycastHit[] hit = Physics.RaycastAll(ray);
                    var isObjOnAnotherObject = false;
                    // The flag is true while the pointer ray still hits the selected object
                    // itself; once the pointer slides off it, ObjectPointerExit fires and holding
                    // ends, so later drag frames go to OnDrag.
                    foreach (var rayhit in hit)
                    {
                        var intObject = rayhit.collider.GetComponent<UserInputInteractiveObject>();
                        if (intObject == _currentlySelectedInteractiveObject)
                        {
                            isObjOnAnotherObject = true;
                            break;
                        }
                    }

                    if (!isObjOnAnotherObject)
                    {
                        OnPointerExit(obj);
                        _isHoldingWorldObject = false;
                    }
                }
                if (_currentlySelectedInteractiveObject.IsBlockingMovements) return;
            }

            if (OnDrag != null)
                OnDrag(eventData.delta, eventData.position);

        }


        public void OnBeginDrag(PointerEventData eventData)
        {

            if (!Camera)
            {
                return;
            }

            var ray = Camera.ScreenPointToRay(eventData.position);
            RaycastHit hit;
            // Unlike OnPointerDown, a drag start does not check _isHoldingWorldObject and selects
            // only drag objects; if the ray hits nothing the first delta goes to OnDrag, and a hit
            // on a non-draggable collider raises neither event.
            if (Physics.Raycast(ray, out hit))
            {
                var intObject = hit.collider.GetComponent<UserInputDragInteractiveObject>();
                if (intObject != null)
                {
                    _isHoldingWorldObject = true;
                    _currentlySelectedInteractiveObject = intObject;
                    if (ObjectDragStarted != null) ObjectDragStarted(intObject);
                }
            }
            else
            {
                if (OnDrag != null)
                    OnDrag(eventData.delta, eventData.position);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {

            // ObjectRelease is raised with the current selection, which is null when no object was
            // held.
            if (ObjectRelease != null) ObjectRelease(_currentlySelectedInteractiveObject);
            _isHoldingWorldObject = false;
            if (_currentlySelectedInteractiveObject != null)
            {
                var handler = ObjectDropped;
                // The drop ray starts at the dragged object and points away from the camera, so it
                // finds what lies behind the object as the player sees it; the nearest hit
                // carrying UserInputInteractiveObject is the target.
                var hits = Physics.RaycastAll(_currentlySelectedInteractiveObject.transform.position,
                    (_currentlySelectedInteractiveObject.transform.position - Camera.transform.position));
                var nearestHit = hits.OrderBy(hit => hit.distance).FirstOrDefault(hit => hit.collider.GetComponent<UserInputInteractiveObject>() != null);
                // When no hit qualifies, FirstOrDefault returns a default RaycastHit whose
                // collider is null, which the check below treats as no drop.
                var dropCollider = nearestHit.collider;
                if (handler != null && dropCollider != null && _currentlySelectedInteractiveObject is UserInputDragInteractiveObject)
                {
                    handler(_currentlySelectedInteractiveObject as UserInputDragInteractiveObject, dropCollider.GetComponent<UserInputInteractiveObject>());

                }
                _currentlySelectedInteractiveObject = null;
            }

        }

        public void OnPointerExit(UserInputInteractiveObject interactiveObject)
        {
            if (ObjectPointerExit != null) ObjectPointerExit(interactiveObject);
        }
    }
}
