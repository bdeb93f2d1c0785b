/*
 * Drives a one-shot animation through the inherited Handler. Play raises OnAnimationStart and sets
 * the "Action" entry to true. A leave handler registered in Init clears it again when the "Base
 * Layer.Action" state is exited, as Stop does on demand.
 */
using System;

namespace DRARITEC.Zalravio.Animation
{
    public class SingleActionAnimationController : DRARITEC.Animation.BaseAnimationController
    {
        public Action OnAnimationStart;

        protected override void Init()
        {
            base.Init();
            Handler.AddLeaveHandler("Base Layer.Action", OnAnimationEnd);
        }

        public void Play()
        {
            if (OnAnimationStart != null)
            {
                OnAnimationStart();
            }
            Handler["Action"] = true;
        }

        public void Stop()
        {
            Handler["Action"] = false;
        }

        private void OnAnimationEnd()
        {
            Handler["Action"] = false;
        }
    }
}
