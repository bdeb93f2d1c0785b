using System;
using System.Collections.Generic;
using System.Linq;

namespace DRARITEC.Generic.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// A null sequence counts as empty.
        /// </summary>
        public static bool IsEmpty<T>(this IEnumerable<T> source)
        {
            return source == null || !source.Any();
        }

        public static T RandomElement<T>(this IList<T> source)
        {
            return source[UnityEngine.Random.Range(0, source.Count)];
        }

        /// <summary>
        /// Shuffles in place (Fisher-Yates).
        /// </summary>
        public static void Shuffle<T>(this IList<T> source)
        {
            for (int i = source.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                T temp = source[i];
                source[i] = source[j];
                source[j] = temp;
            }
        }

        /// <summary>
        /// Invokes the action if anyone is subscribed.
        /// </summary>
        public static void Dispatch<T>(this Action<T> action, T arg)
        {
            if (action != null)
            {
                action(arg);
            }
        }
    }
}
