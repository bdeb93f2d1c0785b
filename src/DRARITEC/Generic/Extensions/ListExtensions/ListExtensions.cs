using System.Collections.Generic;

namespace DRARITEC.Generic.Extensions.ListExtensions
{
    public static class ListExtensions
    {
        /// <summary>
        /// A null list counts as empty.
        /// </summary>
        public static bool IsEmpty<T>(this IList<T> list)
        {
            return list == null || list.Count == 0;
        }
    }
}
