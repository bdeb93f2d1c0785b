/*
 * Two-member enum choosing between MultiBlob (0) and Rendered (1) shadows.
 */
namespace DRARITEC.Unity.Platform
{
    public enum ShadowsType
    {
        MultiBlob,
        Rendered
    }
}
