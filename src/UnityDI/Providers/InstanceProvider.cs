/*
 * Returns the same pre-built instance on every request; it ignores the container and performs no
 * injection.
 */
namespace UnityDI.Providers {
  public class InstanceProvider<T> : IObjectProvider<T> where T : class {
    private readonly T _instance;

    public InstanceProvider(T instance) {
      _instance = instance;
    }

    public T GetObject(Container container) {
      return _instance;
    }
  }
}
