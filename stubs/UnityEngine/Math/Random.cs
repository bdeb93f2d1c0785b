// Engine stand-in: UnityEngine.Random, seeded so runs repeat (EngineHost.Reset reseeds).
namespace UnityEngine
{
    public static class Random
    {
        /// <summary>
        /// Never returns max, while Unity's float Range can.
        /// </summary>
        private static System.Random _random = new System.Random(0);

        internal static void Reset() => _random = new System.Random(0);

        public static float value => (float)_random.NextDouble();
        public static float Range(float min, float max) => min + (max - min) * (float)_random.NextDouble();
        public static int Range(int min, int max) => max <= min ? min : _random.Next(min, max);
    }
}
