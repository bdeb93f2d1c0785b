/*
 * Input events for interactive scene objects: press, release, pointer exit and a drag sequence of
 * start, moves and drop.
 */
using System;

namespace DRARITEC {
    public interface IObjectsInteractionInupt {
        event Action<DormeNo.UserInputInteractiveObject> ObjectPress;
        event Action<DormeNo.UserInputInteractiveObject> ObjectRelease;

        event Action<DormeNo.UserInputDragInteractiveObject> ObjectDragStarted;
        /// <summary>
        /// Each drag step passes the dragged object together with a Vector2 and a bool flag.
        /// </summary>
        event Action<DormeNo.UserInputDragInteractiveObject, UnityEngine.Vector2, bool> ObjectDragged;
        /// <summary>
        /// A drop passes the dragged object and a second, plain interactive object.
        /// </summary>
        event Action<DormeNo.UserInputDragInteractiveObject, DormeNo.UserInputInteractiveObject> ObjectDropped;
        event Action<DormeNo.UserInputInteractiveObject> ObjectPointerExit;
    }
}
