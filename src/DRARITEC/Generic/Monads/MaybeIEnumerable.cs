/*
 * Adds a ForEach extension that runs an action on every item of a sequence, in enumeration order.
 */
using System;
using System.Collections.Generic;

namespace DRARITEC.Generic.Monads
{
    public static class MaybeIEnumerable
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }
    }
}
