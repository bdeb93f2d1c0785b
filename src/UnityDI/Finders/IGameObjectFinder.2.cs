/*
 * Contract resolving a string path to a GameObject through Find.
 */
using UnityEngine;

namespace UnityDI.Finders
{
    public interface IGameObjectFinder
    {
        GameObject Find(string path);
    }
}
