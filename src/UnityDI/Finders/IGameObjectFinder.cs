using UnityEngine;

namespace UnityDI.Finders {
  /// <summary>
  /// Interface for finding game objects.
  /// </summary>
  public interface IGameObjectFinder {
    /// <summary>
    /// Find game object on the scene.
    /// </summary>
    /// <param name="path">Path to object.</param>
    /// <returns>Found game object.</returns>
    GameObject Find(string path);
  }
}
