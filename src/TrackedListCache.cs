/*
 * Returns a type's public instance properties that are generic enumerables, excluding string,
 * whose first type argument is assignable to ITracked. Each result is cached per type in a static
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

public static class TrackedListCache
{
    private static readonly Dictionary<Type, PropertyInfo[]> _cache = new Dictionary<Type, PropertyInfo[]>();

    public static PropertyInfo[] GetTrackedLists(Type t)
    {
        if (_cache.TryGetValue(t, out var cached))
            return cached;

        // Only the first generic argument is tested, so List<T> checks T but Dictionary<K,V>
        // checks K.
        var result = t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                      .Where(p => p.PropertyType != typeof(string) &&                     // exclude string
                                  typeof(System.Collections.IEnumerable).IsAssignableFrom(p.PropertyType) && // collections
                                  p.PropertyType.IsGenericType &&                         // generic type args
                                  typeof(ITracked).IsAssignableFrom(p.PropertyType.GetGenericArguments()[0]))
                      .ToArray();

        _cache[t] = result;
        return result;
    }
}
