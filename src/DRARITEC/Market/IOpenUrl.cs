/*
 * Contract exposing one event that hands a string to its subscribers.
 */
using System;

namespace DRARITEC.Market
{
    public interface IOpenUrl
    {
        event Action<string> OpenUrlCallback;
    }
}
