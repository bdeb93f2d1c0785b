/*
 * A fade base class: Fade only moves the object to last sibling, so it draws above its siblings,
 * and does not call onComplete.
 */
using System;
using UnityEngine;
using DRARITEC.Animation;
using DRARITEC.Animation.Engine;
using DRARITEC.Animation.Coroutines;
using DRARITEC.Generic.Extensions;
using UnityEngine.Events;

public abstract class FadeAnimation : MonoBehaviour
{
    public virtual void Fade(bool fade, Action onComplete)
    {
        transform.SetAsLastSibling();
    }
}
