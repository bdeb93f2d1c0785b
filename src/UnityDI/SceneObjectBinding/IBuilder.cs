/*
 * Contract whose BuildUp accepts any scene object typed as object.
 */
namespace UnityDI.SceneObjectBinding
{
    public interface IBuilder
    {
        void BuildUp(object sceneObject);
    }
}
