/*
 * Flags characters below 0x20 other than tab, newline and carriage return. JsonSanitizer either
 * replaces those characters in one string or reports whether any are present.
 * SimpleJsonStringCheck walks an object graph by reflection, checking strings it reaches through
 * public readable instance properties and enumerable items, logs each offending string and returns
 * how many it found. A depth limit, a per-collection item limit and a reference-identity visited
 * set bound the walk and stop cycles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;

/// <summary>
/// Cleans a JSON-ish string by removing invalid control characters that some parsers
/// choke on.
/// Keeps printable chars, plus standard whitespace: \t (09), \n (0A), \r (0D).
/// </summary>
public static class JsonSanitizer
{
    // Regex char class: control chars except \t(09) \n(0A) \r(0D)
    private static readonly Regex Bad = new Regex(@"[\x00-\x08\x0B\x0C\x0E-\x1F]", RegexOptions.Compiled);

    /// <summary>
    /// Null or empty input is returned unchanged; each matching character becomes replacement, so
    /// "a\x01b" gives "a b", and an empty replacement deletes them.
    /// </summary>
    public static string Clean(string s, string replacement = " ")
    {
        if (string.IsNullOrEmpty(s)) return s;
        return Bad.Replace(s, replacement);
    }

    public static bool ContainsIllegalControlChars(string s)
    {
        if (string.IsNullOrEmpty(s)) return false;
        foreach (char c in s)
        {
            // Same rule as the Bad pattern and HasBad, checked by char code; all three must agree.
            if (c < 32 && c != '\t' && c != '\n' && c != '\r') return true;
        }
        return false;
    }
}

public static class SimpleJsonStringCheck
{
    public static int LogOffendingStrings(object root, int maxDepth = 12, int maxItemsPerCollection = 256)
    {
        // Reference identity keeps distinct objects whose Equals treats them as equal from being
        // skipped as already visited.
        var visited = new HashSet<object>(ReferenceEqualityComparer.Instance);
        int count = 0;
        // The root path is the type name, so a nested string reports as e.g.
        // "Order.Items[2].Name"; Walk updates count through the closure.
        Walk(root, root == null ? "null" : root.GetType().Name, maxDepth);
        if (count == 0) UnityEngine.Debug.Log("[JSON-SCAN] no illegal control chars found.");
        return count;

        // --- helpers inside the call to keep it self contained ---
        void Walk(object obj, string path, int depth)
        {
            if (obj == null) return;

            var t = obj.GetType();

            // strings are the key check
            if (obj is string str)
            {
                // Only the first offending character of a string is logged, and the string counts
                // once.
                if (HasBad(str, out int idx, out int badCode))
                {
                    UnityEngine.Debug.LogError($"[BAD] {path}[{idx}] char=0x{badCode:X2} context=\"{Context(str, idx)}\"");
                    count++;
                }
                return;
            }

            // stop clicking at primitives / common BCL value-ish types
            if (depth <= 0) return;
            // Strings are checked before the depth test, so they are still inspected at depth 0;
            // boxed value types are not tracked.
            if (!t.IsValueType && !visited.Add(obj)) return; // cycle guard for ref types

            // IEnumerable (but not IDictionary, handled below)
            if (obj is IEnumerable enumerable && !(obj is IDictionary))
            {
                int i = 0;
                foreach (var item in enumerable)
                {
                    // At most maxItemsPerCollection items are walked, indices 0 to 255 by default;
                    // one extra item is fetched before the break.
                    if (i++ >= maxItemsPerCollection) break;
                    Walk(item, $"{path}[{i - 1}]", depth - 1);
                }
                return;
            }

            // public instance properties only
            var props = t.GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (var p in props)
            {
                if (!p.CanRead) continue;
                var pt = p.PropertyType;
                // string is not primitive, so string properties pass this filter and reach the
                // string check.
                if (pt.IsPrimitive || pt.IsEnum || pt == typeof(decimal) || pt == typeof(DateTime) || pt == typeof(DateTimeOffset) || pt == typeof(Guid))
                    continue;

                object val;
                // Getters that throw, and indexers (which need arguments), are skipped.
                try { val = p.GetValue(obj, null); }
                catch { continue; }

                Walk(val, path + "." + p.Name, depth - 1);
            }
        }

        // Returns index -1 and code 0 when nothing is found.
        static bool HasBad(string s, out int index, out int code)
        {
            index = -1; code = 0;
            if (string.IsNullOrEmpty(s)) return false;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c < 32 && c != '\t' && c != '\n' && c != '\r')
                {
                    index = i; code = (int)c; return true;
                }
            }
            return false;
        }

        // Takes up to ctx chars on each side: i=3 in a 20-char string gives start 0, end 12; tabs
        // and newlines are escaped for a one-line log.
        static string Context(string s, int i, int ctx = 8)
        {
            int start = Math.Max(0, i - ctx);
            int end = Math.Min(s.Length, i + ctx + 1);
            string snippet = s.Substring(start, end - start)
                              .Replace("\n", "\\n")
                              .Replace("\r", "\\r")
                              .Replace("\t", "\\t");
            return "…" + snippet + "…";
        }
    }

    /// <summary>
    /// Hashes by object identity via RuntimeHelpers, matching ReferenceEquals.
    /// </summary>
    private sealed class ReferenceEqualityComparer : IEqualityComparer<object>
    {
        public static readonly ReferenceEqualityComparer Instance = new ReferenceEqualityComparer();
        public new bool Equals(object x, object y) => ReferenceEquals(x, y);
        public int GetHashCode(object obj) => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
    }
}
