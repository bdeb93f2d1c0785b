// Engine stand-in: UnityEngine.AsyncOperation, completed by the player loop at the start of the next frame.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private Action _complete;
        internal bool SceneActivation;

        public bool isDone { get; private set; }
        public float progress { get; private set; }
        public bool allowSceneActivation { get; set; } = true;

        internal AsyncOperation() => Engine.Operations.Add(this);
        internal AsyncOperation(Action complete) : this() => _complete = complete;

        internal void Set(Action complete) => _complete = complete;

        internal void Step()
        {
            if (SceneActivation && !allowSceneActivation)
            {
                progress = 0.9f;
                return;
            }
            Engine.Operations.Remove(this);
            _complete?.Invoke();
            // Progress jumps from 0 straight to 1 here, while Unity raises it bit by bit as
            // loading goes on.
            progress = 1f;
            isDone = true;
        }
    }
}
