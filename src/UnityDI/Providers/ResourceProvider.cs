/*
 * Loads a Resources asset of the derived type on the first request, instantiates one copy, injects
 * it through the container, and returns that copy on every later request.
 */
using UnityEngine;

namespace UnityDI.Providers {
  public class ResourceProvider<TBase, TDerived> : IObjectProvider<TBase>
    where TBase : class
    where TDerived : Object, TBase {
    private bool _inited;
    private TDerived _asset;
    private TDerived _instance;

    private readonly string _path;

    public ResourceProvider(string path) {
      _path = path;
    }

    public TBase GetObject(Container container) {
      // The flag is set even when loading fails, so a missing asset logs one error and every call
      // then returns null without trying again.
      if (!_inited) {
        _asset = Resources.Load<TDerived>(_path);
        _inited = true;
        if (_asset != null) {
          _instance = Object.Instantiate(_asset);
          container.BuildUp(_instance);
        }
        else {
          Debug.LogError("Can't load resource '" + _path + "'");
        }
      }
      return _instance;
    }
  }
}
