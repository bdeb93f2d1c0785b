/*
 * Banner contract: Show takes a Texture2D, Hide takes nothing, plus two click events.
 */
using System;
using UnityEngine;

namespace QuaroLor
{
    public interface IBannerView
    {
        void Show(Texture2D texture);
        void Hide();
        event System.Action BannerClicked;
        event System.Action CloseClicked;
    }
}
