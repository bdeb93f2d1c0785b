/*
 * Input contract raising zoom (float), drag (two Vector2), press-down, press-up and single-tap
 * events, with SetInputEnabled taking a bool.
 */
using UnityEngine;
using System;

namespace DRARITEC.UserInput
{
    public interface IGameUiInput
    {
        event Action<float> OnZoom;
        event Action<Vector2, Vector2> OnDrag;

        event Action<Vector2> OnPressDown;
        event Action<Vector2> OnPressUp;
        event Action<Vector2> OnSingleTap;

        void SetInputEnabled(bool toTrue);
    }
}
