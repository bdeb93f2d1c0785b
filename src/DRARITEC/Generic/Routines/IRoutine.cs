/*
 * Coroutine contracts: an IRoutine is an IEnumerator with start and finish flags, Break and an
 * ExitValue, and an executor starts or stops routines.
 */
using System.Collections;

namespace DRARITEC.Generic.Routines {
    public interface IRoutine : IEnumerator {
        bool IsStarted { get; }
        bool IsFinished { get; }
        void Break ();
        object ExitValue { get; }
    }

    public interface IRoutineExecutor {
        IRoutine StartRoutine (IEnumerator routine);
        IRoutine StartRoutine (IRoutine cr);
        void StopRoutine (IRoutine cr);
    }

    /// <summary>
    /// A parameterless bool delegate, separate from System.Predicate&lt;T&gt;.
    /// </summary>
    public delegate bool Predicate();
}
