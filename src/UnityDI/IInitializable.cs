/*
 * Contract with a single parameterless Initialize method returning void.
 */
namespace UnityDI
{
    public interface IInitializable
    {
        void Initialize();
    }
}
