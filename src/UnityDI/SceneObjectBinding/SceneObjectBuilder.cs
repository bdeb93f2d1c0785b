/*
 * A container that sets itself as the static scene-object builder when constructed, so the most
 * recently constructed one is used.
 */
namespace UnityDI.SceneObjectBinding {
  public class SceneObjectBuilder : Container, IBuilder {
    public SceneObjectBuilder() {
      SceneObject.Builder = this;
    }

    public void BuildUp(SceneObject sceneObject) {
      base.BuildUp(sceneObject);
    }
  }
}
