/*
 * Generic contract returning a T, limited to reference types, from a Container.
 */
namespace UnityDI.Providers
{
    public interface IObjectProvider<T> where T : class
    {
        T GetObject(Container container);
    }
}
