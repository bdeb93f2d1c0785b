// Engine stand-in: UnityEngine.Behaviour (a component that can be enabled and disabled).
namespace UnityEngine
{
    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (gameObject != null) Engine.Refresh(gameObject, false);
            }
        }

        public bool isActiveAndEnabled => _live;
        internal override bool WantsLive => _enabled;
    }
}
