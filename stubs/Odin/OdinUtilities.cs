// Stand-in for Odin's collection helpers (Sirenix.Utilities): HashSet.AddRange and IEnumerable.ForEach.
using System;
using System.Collections.Generic;

namespace Sirenix.Utilities
{
    public static class HashSetExtensions
    {
        public static HashSet<T> AddRange<T>(this HashSet<T> hashSet, IEnumerable<T> range)
        {
            hashSet.UnionWith(range);
            return hashSet;
        }
    }

    public static class LinqExtensions
    {
        public static IEnumerable<T> ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in source)
            {
                action(item);
            }
            return source;
        }
    }
}
