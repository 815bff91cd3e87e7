using System.Collections.Generic;
using System.Linq;

namespace LMS.Helpers
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Tells whether the collection is null or holds no item.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
        {
            return source == null || !source.Any();
        }
    }
}
