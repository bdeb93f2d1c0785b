/*
 * Animation event naming a sub-state and clip, with play and stop times and Enter, Play, Stop,
 * Leave hooks.
 */
namespace DRARITEC.Animation {
    public interface IAnimationEvent {
        string SubStateName { get; set; }
        string AnimationName { get; set; }

        float TimeToPlay { get; set; }
        float TimeToStop { get; set; }

        void Enter();
        void Play();
        void Stop();
        void Leave();
    }
}
