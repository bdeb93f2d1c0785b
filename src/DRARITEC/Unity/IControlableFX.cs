namespace DRARITEC.Unity
{
    /// <summary>
    /// Interface must be implemented by custom FX player, which doesn't support
    /// Unity 3d Particle System and Unity 3d Audio Source.
    /// </summary>
    public interface IControlableFX
    {
        /// <summary>
        /// For effects that are not a Particle System or an Audio Source, so the caller starts and
        /// stops them through this interface.
        /// </summary>
        bool IsPlaying { get; }
        void Play();
        /// <summary>
        /// When clear is true, what is already shown is removed as well as stopped.
        /// </summary>
        void Stop(bool clear = false);
    }
}
