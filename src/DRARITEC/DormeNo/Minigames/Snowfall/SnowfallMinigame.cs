/*
 * Snowfall variant of the falling-object minigame, adding nothing to its base.
 */
namespace DRARITEC.DormeNo.Minigames.Snowfall
{
    using UniRx;
    using UnityEngine;

    public class SnowfallMinigame : BaseFallingObjectMinigame
    {
    }
}
