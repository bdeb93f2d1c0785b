/*
 * Finds a scene object by path with GameObject.Find and throws ContainerException instead of
 * returning null when nothing matches.
 */
using UnityEngine;

namespace UnityDI.Finders {
  public class DefaultFinder : IGameObjectFinder {
    public GameObject Find(string path) {
      var result = GameObject.Find(path);

      if (result == null) {
        throw new ContainerException("Can't find game object \"" + path + "\"");
      }

      return result;
    }
  }
}
