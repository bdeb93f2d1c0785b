/*
 * Ad contract with Init, bool-returning TryToShowAd and CanShowAnything, and Shown/Closed events.
 */
using System;

namespace QuaroLor
{
    public interface IExternalAdvertisingNetwork
    {
        event Action Shown;
        event Action Closed;

        void Init();
        bool TryToShowAd();
        bool CanShowAnything();
    }
}
