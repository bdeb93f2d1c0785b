/*
 * Creates a new instance on every request and injects its dependencies through the container
 * before returning it.
 */
namespace UnityDI.Providers {
  public class ActivatorObjectProvider<T> : IObjectProvider<T> where T : class, new() {
    public T GetObject(Container container) {
      var result = new T();
      container.BuildUp(result);
      return result;
    }
  }
}
