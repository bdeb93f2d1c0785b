/*
 * Creates one instance on the first request, injects it through the container, and returns that
 * same instance on every later call to this provider.
 */
namespace UnityDI.Providers {
  public class SingletonProvider<T> : IObjectProvider<T> where T : class, new() {
    private T _instance;

    public T GetObject(Container container) {
      if (_instance == null) {
        _instance = new T();
        container.BuildUp(_instance);
      }
      return _instance;
    }
  }
}
