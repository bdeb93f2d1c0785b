/*
 * Wraps one pooled object holding a PrefabFX. Play starts the effect and returns the same wrapper
 * for chaining. Stop halts the effect, deactivates the instance and hands it back to
 * PoolManagerSingleton.
 */
using DRARITEC.Unity.ObjectPool;

namespace DRARITEC.Animation
{
    internal class PlayingFX
    {
        private readonly PoolObject _poolObject;
        private DRARITEC.Unity.PrefabFX _prefabFx;

        public PlayingFX(PoolObject poolObject)
        {
            _poolObject = poolObject;
        }

        public PlayingFX Play()
        {
            if (_poolObject.Instance != null)
            {
                _prefabFx = _poolObject.Instance.GetComponent< Unity.PrefabFX>();
                _prefabFx.Play();
            }

            return this;
        }

        public void Stop()
        {
            // Does nothing unless Play found an instance, so an object whose instance was null is
            // not pushed back to the pool.
            if (_prefabFx != null)
            {
                _prefabFx.Stop(true);
                _poolObject.Instance.SetActive(false);
                PoolManagerSingleton.Push(_poolObject, true);
            }
        }
    }
}
