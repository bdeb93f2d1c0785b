/*
 * Raises TriggerExited with this object when a collider that carries a CharacterView leaves its
 * trigger. Other colliders are ignored.
 */
using System;
using DRARITEC.DormeNo.View;
using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace DRARITEC.DormeNo
{
    public class WorldInteractiveObject : SceneObject
    {
        public WorldInteractiveObjectTypes Id;

        public event Action<WorldInteractiveObject> TriggerExited;
        public void OnTriggerExit(Collider other)
        {
            var character = other.GetComponent<CharacterView>();

            if (character == null)
                return;

            // The handler is copied to a local so the null check and the call use the same
            // subscriber list.
            Action<WorldInteractiveObject> handler = TriggerExited;
            if (handler != null) handler(this);
        }
    }
}
