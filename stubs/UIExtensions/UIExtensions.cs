// Stand-in for the Unity UI Extensions library: src only imports its namespace (UnityEngine.UI.Extensions) and uses nothing from it.
namespace UnityEngine.UI.Extensions
{
    public static class UIExtensionsNamespace
    {
    }
}
