/*
 * Creates falling objects under this transform and reports each new one through the Spawned event.
 */
namespace DRARITEC.DormeNo.Minigames.FallingObjects
{
    using System;
    using UnityEngine;

    public class SpawnPoint : MonoBehaviour
    {
        public event Action<BaseFallingObject> Spawned;

        private void OnSpawned(BaseFallingObject o)
        {
            Action<BaseFallingObject> handler = Spawned;
            if (handler != null)
            {
                handler(o);
            }
        }

        /// <summary>
        /// Init runs before parenting; the object is then placed one unit up in local space at unit
        /// scale, and Spawned fires only after that, so listeners get it already placed.
        /// </summary>
        public BaseFallingObject Spawn(BaseFallingObject prefab, float timeToReachTheGround)
        {
            BaseFallingObject obj = Instantiate(prefab);
            obj.Init(timeToReachTheGround);
            obj.transform.SetParent(transform);
            obj.transform.localPosition = Vector3.up;
            obj.transform.localScale = Vector3.one;

            this.OnSpawned(obj);
            return obj;
        }
    }
}
