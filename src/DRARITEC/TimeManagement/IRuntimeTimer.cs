/*
 * Contract pairing Invoke(action, delay) and Cancel(action) with a parameterless Update.
 */
using System;

namespace DRARITEC.TimeManagement
{
    public interface IRuntimeTimer
    {
        void Cancel(Action action);
        void Invoke(Action action, float delay);
        void Update();
    }
}
