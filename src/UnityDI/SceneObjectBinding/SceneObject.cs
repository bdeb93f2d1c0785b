/*
 * Base class for scene components whose dependencies are injected through a shared static builder,
 * which must be assigned before any Awake runs. Awake injects once, then calls Initialize on
 * components that implement IInitializable.
 */
using UnityEngine;

namespace UnityDI.SceneObjectBinding {
  public class SceneObject : MonoBehaviour {
    public static IBuilder Builder { get; set; }

    public bool BuiltUp { get; private set; }

    public virtual void Awake() {
      if (BuiltUp) {
        return;
      }

      BuiltUp = true;
      Builder.BuildUp(this);
      if (this is IInitializable) {
        var initializable = (IInitializable) this;
        initializable.Initialize();
      }
    }

    /// <summary>
    /// Injects without calling Initialize; because BuiltUp is then set, a later Awake returns early
    /// and does not call Initialize.
    /// </summary>
    public void BuildUp() {
      if (BuiltUp) {
        return;
      }
      BuiltUp = true;
      Builder.BuildUp(this);
    }
  }
}
