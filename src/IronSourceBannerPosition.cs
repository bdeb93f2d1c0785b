using UnityEngine;

/// <summary>
/// Banner ad placement
/// </summary>
public enum IronSourceBannerPosition
{
    /// <summary>
    /// TOP starts at 1, so BOTTOM is 2 and no member is 0.
    /// </summary>
    TOP = 1,
    BOTTOM
}
