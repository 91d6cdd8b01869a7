// Replacement for the Realm .NET SDK: the part of the Realm query language that Filter() accepts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using MongoDB.Bson;

namespace Realms
{
    /// <summary>
    /// Recursive-descent parser turning a predicate into a test on an object. Supported: ==, =, !=, &lt;&gt;,
    /// &lt;, &gt;, &lt;=, &gt;=, LIKE, CONTAINS, BEGINSWITH, ENDSWITH (each with [c]), AND/&amp;&amp;, OR/||, NOT/!,
    /// parentheses, $n arguments, quoted strings, numbers, true, false, null, dotted property paths through
    /// links and lists, and ANY/SOME/ALL/NONE before a path. A path through a list matches if any element does.
    /// </summary>
    internal sealed class QueryParser
    {
        private readonly List<string> _tokens = new List<string>();
        private readonly object[] _args;
        private int _pos;

        private QueryParser(string text, object[] args)
        {
            _args = args;
            Tokenize(text);
        }

        public static Func<object, bool> Parse(string predicate, object[] args)
        {
            var parser = new QueryParser(predicate, args);
            var test = parser.ParseOr();
            if (parser._pos < parser._tokens.Count)
                throw new ArgumentException($"Invalid predicate '{predicate}': unexpected '{parser._tokens[parser._pos]}'.");
            return test;
        }

        // ---- tokens ----

        private void Tokenize(string s)
        {
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                int start = i;
                if (c == '\'' || c == '"')
                {
                    // Kept with its quotes and backslash escapes; Literal() takes them apart.
                    for (i++; i < s.Length && s[i] != c; i++) if (s[i] == '\\') i++;
                    if (i >= s.Length) throw new ArgumentException($"Invalid predicate '{s}': unterminated string.");
                    i++;
                }
                else if (char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '@' || (c == '-' && i + 1 < s.Length && char.IsDigit(s[i + 1])))
                {
                    for (i++; i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '.' || s[i] == '@'); i++) { }
                    if (i < s.Length && s[i] == '[') i = s.IndexOf(']', i) + 1;   // LIKE[c]
                }
                else if (i + 1 < s.Length && new[] { "==", "!=", "<>", "<=", ">=", "&&", "||" }.Contains(s.Substring(i, 2))) i += 2;
                else i++;
                _tokens.Add(s.Substring(start, i - start));
            }
        }

        private string Peek => _pos < _tokens.Count ? _tokens[_pos] : null;

        private bool Accept(params string[] words)
        {
            if (Peek == null || !words.Any(w => string.Equals(w, Peek, StringComparison.OrdinalIgnoreCase))) return false;
            _pos++;
            return true;
        }

        private string Next() => _pos < _tokens.Count ? _tokens[_pos++] : throw new ArgumentException("Invalid predicate: it ends too early.");

        // ---- grammar ----

        private Func<object, bool> ParseOr()
        {
            var left = ParseAnd();
            while (Accept("OR", "||"))
            {
                var a = left; var b = ParseAnd();
                left = o => a(o) || b(o);
            }
            return left;
        }

        private Func<object, bool> ParseAnd()
        {
            var left = ParseNot();
            while (Accept("AND", "&&"))
            {
                var a = left; var b = ParseNot();
                left = o => a(o) && b(o);
            }
            return left;
        }

        private Func<object, bool> ParseNot()
        {
            if (Accept("NOT", "!"))
            {
                var inner = ParseNot();
                return o => !inner(o);
            }
            if (Accept("("))
            {
                var inner = ParseOr();
                if (!Accept(")")) throw new ArgumentException("Invalid predicate: missing ')'.");
                return inner;
            }
            if (Accept("TRUEPREDICATE")) return o => true;
            if (Accept("FALSEPREDICATE")) return o => false;
            return ParseComparison();
        }

        private Func<object, bool> ParseComparison()
        {
            string quantifier = Accept("ANY", "SOME") ? "ANY" : Accept("ALL") ? "ALL" : Accept("NONE") ? "NONE" : "ANY";
            var left = ParseOperand();
            string op = Next();
            bool ignoreCase = op.EndsWith("[c]", StringComparison.OrdinalIgnoreCase);
            // A [d] modifier, diacritic-insensitive in Realm, is dropped here with no effect; only
            // [c] changes the test.
            if (op.Contains('[')) op = op.Substring(0, op.IndexOf('['));
            op = op.ToUpperInvariant();
            // IN and BETWEEN, which Realm's query language accepts, are rejected here as unknown
            // operators.
            if (!new[] { "==", "=", "!=", "<>", "<", ">", "<=", ">=", "LIKE", "CONTAINS", "BEGINSWITH", "ENDSWITH" }.Contains(op))
                throw new ArgumentException($"Invalid predicate: unknown operator '{op}'.");
            var right = ParseOperand();
            return o =>
            {
                var rightValues = right(o).ToList();
                Func<object, bool> matches = l => rightValues.Any(r => Compare(l, op, r, ignoreCase));
                var leftValues = left(o);
                return quantifier == "ALL" ? leftValues.All(matches) : quantifier == "NONE" ? !leftValues.Any(matches) : leftValues.Any(matches);
            };
        }

        /// <summary>An operand gives the values it stands for on an object (several for a path through a list).</summary>
        private Func<object, IEnumerable<object>> ParseOperand()
        {
            string token = Next();
            if (token[0] == '\'' || token[0] == '"')
            {
                var literal = new Literal(token.Substring(1, token.Length - 2));
                return o => new object[] { literal };
            }
            if (token[0] == '$')
            {
                int n = int.Parse(token.Substring(1), CultureInfo.InvariantCulture);
                if (n >= _args.Length) throw new ArgumentException($"Invalid predicate: argument ${n} was not given.");
                var arg = _args[n];
                return o => new[] { arg };
            }
            if (char.IsDigit(token[0]) || token[0] == '-')
            {
                object number = long.TryParse(token, NumberStyles.Integer, CultureInfo.InvariantCulture, out long l) ? l
                    : double.Parse(token, CultureInfo.InvariantCulture);
                return o => new[] { number };
            }
            switch (token.ToLowerInvariant())
            {
                case "true": return o => new object[] { true };
                case "false": return o => new object[] { false };
                case "null": case "nil": return o => new object[] { null };
            }
            var path = token.Split('.');
            return o => Follow(new[] { o }, path);
        }

        private static IEnumerable<object> Follow(IEnumerable<object> objects, string[] path)
        {
            foreach (var name in path)
            {
                objects = objects.SelectMany(o =>
                {
                    if (!(o is RealmObjectBase obj)) return Enumerable.Empty<object>();
                    // Aggregates such as @count or @size, which Realm accepts after a list, end
                    // here as a property that is not found and throw.
                    var p = ClassInfo.Of(obj.GetType()).Find(name)
                            ?? throw new ArgumentException($"Property '{name}' not found in class '{obj.GetType().Name}'.");
                    var value = p.Get(obj);
                    return p.IsList ? ((IEnumerable)value).Cast<object>() : new[] { value };
                }).ToList();
            }
            return objects;
        }

        // ---- comparing ----

        /// <summary>A quoted string from the predicate, escapes still in (LIKE reads them; others drop them).</summary>
        private sealed class Literal
        {
            public readonly string Raw;
            public Literal(string raw) { Raw = raw; }

            public string Text
            {
                get
                {
                    var sb = new StringBuilder();
                    for (int i = 0; i < Raw.Length; i++) sb.Append(Raw[i] == '\\' && i + 1 < Raw.Length ? Raw[++i] : Raw[i]);
                    return sb.ToString();
                }
            }
        }

        private static bool Compare(object left, string op, object right, bool ignoreCase)
        {
            if (left is Literal ll) left = ll.Text;
            string pattern = right is Literal rl ? rl.Raw : right as string;
            if (right is Literal literal) right = literal.Text;
            var comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            switch (op)
            {
                case "==": case "=": return Equal(left, right, comparison);
                case "!=": case "<>": return !Equal(left, right, comparison);
                case "LIKE": return left is string s && pattern != null && Like(s, pattern, ignoreCase);
                case "CONTAINS": return left is string s1 && right is string r1 && s1.IndexOf(r1, comparison) >= 0;
                case "BEGINSWITH": return left is string s2 && right is string r2 && s2.StartsWith(r2, comparison);
                case "ENDSWITH": return left is string s3 && right is string r3 && s3.EndsWith(r3, comparison);
            }
            if (left == null || right == null) return false;
            int order = Order(left, right);
            return op == "<" ? order < 0 : op == ">" ? order > 0 : op == "<=" ? order <= 0 : order >= 0;
        }

        private static bool Equal(object a, object b, StringComparison comparison)
        {
            if (a == null || b == null) return a == null && b == null;
            if (a is string sa && b is string sb) return string.Equals(sa, sb, comparison);
            if (IsNumber(a) && IsNumber(b)) return Order(a, b) == 0;
            if (a is ObjectId || b is ObjectId) return a.ToString() == b.ToString();
            return a.Equals(b);
        }

        private static int Order(object a, object b)
        {
            if (Values.IsInteger(a) && Values.IsInteger(b)) return Convert.ToInt64(a).CompareTo(Convert.ToInt64(b));
            if (IsNumber(a) && IsNumber(b)) return Convert.ToDouble(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(b, CultureInfo.InvariantCulture));
            if (a is string sa && b is string sb) return string.CompareOrdinal(sa, sb);
            if (a is IComparable c && a.GetType() == b.GetType()) return c.CompareTo(b);
            throw new ArgumentException($"Can't compare {a.GetType().Name} with {b.GetType().Name}.");
        }

        private static bool IsNumber(object v) => Values.IsInteger(v) || v is double || v is float || v is decimal;

        /// <summary>Wildcard match: * any run of characters, ? one character, \x the character x itself.</summary>
        private static bool Like(string text, string pattern, bool ignoreCase)
        {
            var tokens = new List<(char C, bool Literal)>();
            for (int i = 0; i < pattern.Length; i++)
                tokens.Add(pattern[i] == '\\' && i + 1 < pattern.Length ? (pattern[++i], true) : (pattern[i], false));
            Func<char, char, bool> same = (x, y) => ignoreCase ? char.ToUpperInvariant(x) == char.ToUpperInvariant(y) : x == y;

            int t = 0, p = 0, starP = -1, starT = 0;
            while (t < text.Length)
            {
                if (p < tokens.Count && !tokens[p].Literal && tokens[p].C == '*') { starP = p++; starT = t; }
                else if (p < tokens.Count && ((!tokens[p].Literal && tokens[p].C == '?') || same(tokens[p].C, text[t]))) { p++; t++; }
                else if (starP >= 0) { p = starP + 1; t = ++starT; }
                else return false;
            }
            while (p < tokens.Count && !tokens[p].Literal && tokens[p].C == '*') p++;
            return p == tokens.Count;
        }
    }
}
