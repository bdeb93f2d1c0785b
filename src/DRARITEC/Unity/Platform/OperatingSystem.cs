/*
 * Three-member enum: iOS is 0, Android 1, Unknown 2.
 */
namespace DRARITEC.Unity.Platform
{
    public enum OperatingSystem
    {
        iOS,
        Android,
        Unknown
    }
}
