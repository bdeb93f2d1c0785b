/*
 * Adds press and release events and an optional progress source to an interactive object; the two
 * trigger methods only raise their events with this object.
 */
using System;
using UnityEngine;

namespace DRARITEC.DormeNo
{
    public class UserInputReleaseInteractiveObject : UserInputInteractiveObject
    {
        public event Action<UserInputReleaseInteractiveObject> Pressed;
        public event Action<UserInputReleaseInteractiveObject> Released;

        private Func<float> GetProgress;

        public void SetProgressDelegate(Func<float> func) {
            GetProgress = func;
        }

        public float Progress {
            // Gives -1 while no progress delegate is set.
            get { return GetProgress == null ? -1 : GetProgress(); }
        }

        public void PressInteractiveObject() {
            Pressed?.Invoke(this);
        }

        public void ReleaseInteractiveObject() {
            Released?.Invoke(this);
        }
    }
}
