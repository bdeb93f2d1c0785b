/*
 * Serializable pair of a PrefabFX and a name that labels it.
 */
using System;
using DRARITEC.Unity;
using UnityEngine;

namespace DRARITEC.Animation
{
    [Serializable]
    public class FXContainerEntry
    {
        [SerializeField]
        public PrefabFX PrefabFX;
        [SerializeField]
        public string EntryName;
    }
}
