using UnityDI.Finders;
using UnityEngine;

namespace UnityDI.Providers {
  /// <summary>
  /// Looks the component up in the scene on every call, so it is found again after a scene load.
  /// </summary>
  public class SceneObjectProvider<T> : IObjectProvider<T> where T : Component {
    private readonly string _path;
    private readonly IGameObjectFinder _finder = new DefaultFinder();

    public SceneObjectProvider(string path) {
      _path = path;
    }

    public T GetObject(Container container) {
      return _finder.Find(_path).GetComponent<T>();
    }
  }
}
