// Engine stand-in: engine enums that src names.
namespace UnityEngine
{
    [System.Flags]
    public enum HideFlags
    {
        HideInHierarchy = 1, NotEditable = 8, DontUnloadUnusedAsset = 32, DontSave = 52
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian,
        Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish,
        Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, Unknown = 42
    }

    public enum TextAnchor { MiddleCenter = 4 }
    public enum DeviceType { Handheld = 1 }
    public enum NPOTSupport { Full = 2 }
    /// <summary>
    /// This enum has no members here, unlike Unity's, so only its default value exists.
    /// </summary>
    public enum RenderTextureFormat { }
    public enum FullScreenMovieControlMode { Hidden = 3 }
}
