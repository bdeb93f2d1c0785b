// Engine stand-in: renderers, mesh filter, projector and particle system as plain data (no drawing).
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material _material;
        private Material[] _materials;

        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }
        /// <summary>
        /// This assumes a unit box at the transform, scaled by lossyScale and ignoring rotation,
        /// whereas Unity measures the renderer's actual mesh or sprite.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);

        // like the engine: the first access gives this renderer its own copy of the shared material
        public Material material
        {
            get
            {
                if (_material == null) sharedMaterial = _material = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
                return _material;
            }
            set => sharedMaterial = _material = value;
        }

        public Material[] materials
        {
            get => _materials ?? (_materials = new[] { material });
            set => _materials = value;
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; } = new Mesh();
    }

    public class Projector : Behaviour { }

    // Plays for `duration` seconds of game time, then stops (unless `loop`).
    public class ParticleSystem : Component
    {
        public float duration = 1f;
        public bool loop;
        public bool playOnAwake = true;
        private float _played;

        public bool isPlaying { get; private set; }

        internal override void DoAwake()
        {
            if (playOnAwake) Play();
        }

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            isPlaying = true;
            _played = 0f;
            if (withChildren)
                foreach (var ps in GetComponentsInChildren<ParticleSystem>())
                    if (ps != this) { ps.isPlaying = true; ps._played = 0f; }
        }

        /// <summary>
        /// Unlike Unity, whose Stop also stops child systems by default, only this system stops
        /// here.
        /// </summary>
        public void Stop() => isPlaying = false;
        public void Clear() { }

        internal override void DoUpdate()
        {
            if (!isPlaying || loop) return;
            _played += Time.deltaTime;
            if (_played >= duration) isPlaying = false;
        }
    }
}
