// Engine stand-in: NavMeshAgent moving straight toward its destination at its speed, once a frame.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        private Vector3 _destination;

        public float speed = 3.5f;
        public float stoppingDistance;
        public bool isStopped;

        public bool hasPath { get; private set; }
        /// <summary>Measured at the agent's frame update; 0 when it has no path.</summary>
        public float remainingDistance { get; private set; }
        public Vector3 velocity { get; private set; }

        /// <summary>
        /// Always true, with hasPath set at once; Unity may return false, and computes the path
        /// over later frames while pathPending is true.
        /// </summary>
        public bool SetDestination(Vector3 target)
        {
            _destination = target;
            hasPath = true;
            return true;
        }

        public void Stop() { isStopped = true; }

        public void ResetPath()
        {
            hasPath = false;
            remainingDistance = 0f;
            velocity = Vector3.zero;
        }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            ResetPath();
            return true;
        }

        internal void Tick(float deltaTime)
        {
            if (!isActiveAndEnabled || !hasPath) return;
            var offset = _destination - transform.position;
            var distance = offset.magnitude;
            velocity = Vector3.zero;
            if (!isStopped && distance > stoppingDistance)
            {
                var step = speed * deltaTime;
                if (step >= distance)
                {
                    transform.position = _destination;
                    distance = 0f;
                }
                else
                {
                    transform.position += offset / distance * step;
                    distance -= step;
                }
                velocity = offset / offset.magnitude * speed;
            }
            remainingDistance = distance;
        }
    }
}
