/*
 * Adapts a typed object provider to the untyped provider interface, so providers of different
 * types can be stored together and called with the container.
 */
using UnityDI.Providers;

namespace UnityDI {
  internal class ProviderWrapper<T> : IProviderWrapper where T : class {
    private readonly IObjectProvider<T> _provider;

    public ProviderWrapper(IObjectProvider<T> provider) {
      _provider = provider;
    }

    public object GetObject(Container container) {
      return _provider.GetObject(container);
    }
  }
}
