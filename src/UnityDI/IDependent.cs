/*
 * Contract with one OnInjected callback method taking no arguments.
 */
namespace UnityDI
{
    public interface IDependent
    {
        void OnInjected();
    }
}
