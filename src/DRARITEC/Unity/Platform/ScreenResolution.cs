/*
 * Three ordered tiers: SD (0), HD (1), SHD (2).
 */
namespace DRARITEC.Unity.Platform
{
    public enum ScreenResolution
    {
        SD,
        HD,
        SHD
    }
}
