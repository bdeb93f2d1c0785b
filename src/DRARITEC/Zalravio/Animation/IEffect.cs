/*
 * Effect played once, calling back when its animation ends.
 */
using System;

namespace DRARITEC.Zalravio.Animation {
    public interface IEffect {
        void Play(Action onAnimationEnd);
    }
}
