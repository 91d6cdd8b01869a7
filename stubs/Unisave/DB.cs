// Stand-in for Unisave's DB facade and its AQL queries (the ArangoDB back end can't be had here):
// a small evaluator for "FOR v IN coll [FILTER expr]* [SORT expr [ASC|DESC], ...] [LIMIT [offset,] count] RETURN expr"
// over the documents in EntityStore.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Unisave.Entities;

namespace Unisave.Facades
{
    public static class DB
    {
        public static EntityQuery<T> TakeAll<T>() where T : Entity, new() => new EntityQuery<T>();

        public static AqlQuery Query(string aql) => new AqlQuery(aql);
    }

    public class AqlQuery
    {
        readonly string aql;

        public AqlQuery(string aql) { this.aql = aql; }

        public List<T> GetAs<T>() => new AqlRunner(aql).Run().Select(EntityStore.FromDocument<T>).ToList();
    }

    class AqlRunner
    {
        static readonly Regex TokenRx = new Regex(
            @"\G\s*(?:(?<str>'(?:[^'\\]|\\.)*'|""(?:[^""\\]|\\.)*"")|(?<num>\d+(?:\.\d+)?(?:[eE][-+]?\d+)?)" +
            @"|(?<op>==|!=|<=|>=|&&|\|\||[<>.,()!-])|(?<word>[A-Za-z_][A-Za-z0-9_]*))");

        readonly List<(string kind, string text)> tokens = new List<(string, string)>();
        int pos;
        string variable;

        public AqlRunner(string aql)
        {
            int at = 0;
            for (Match m = TokenRx.Match(aql, at); m.Success && m.Length > 0; m = TokenRx.Match(aql, at))
            {
                at += m.Length;
                string kind = new[] { "str", "num", "op", "word" }.First(k => m.Groups[k].Success);
                tokens.Add((kind, m.Groups[kind].Value));
            }
            if (aql.Substring(at).Trim().Length > 0) throw new FormatException("AQL: cannot read '" + aql.Substring(at).Trim() + "'");
        }

        public List<JToken> Run()
        {
            Expect("FOR");
            variable = Next().text;
            Expect("IN");
            IEnumerable<JToken> rows = EntityStore.LoadDocuments(Next().text);
            while (true)
            {
                if (Accept("FILTER"))
                {
                    var condition = ParseOr();
                    rows = rows.Where(d => Truthy(condition(d))).ToList();
                }
                else if (Accept("SORT"))
                {
                    var keys = new List<(Func<JToken, JToken> key, bool descending)>();
                    do
                    {
                        var key = ParseOr();
                        bool descending = Accept("DESC");
                        if (!descending) Accept("ASC");
                        keys.Add((key, descending));
                    } while (Accept(","));
                    var list = rows.ToList();
                    var order = Enumerable.Range(0, list.Count).ToList();
                    order.Sort((a, b) =>
                    {
                        foreach (var (key, descending) in keys)
                        {
                            int c = Compare(key(list[a]), key(list[b]));
                            if (c != 0) return descending ? -c : c;
                        }
                        return a.CompareTo(b);
                    });
                    rows = order.Select(i => list[i]).ToList();
                }
                else if (Accept("LIMIT"))
                {
                    int first = ParseCount(), offset = 0, count = first;
                    if (Accept(",")) { offset = first; count = ParseCount(); }
                    rows = rows.Skip(offset).Take(count).ToList();
                }
                else if (Accept("RETURN"))
                {
                    var result = ParseOr();
                    if (pos != tokens.Count) throw new FormatException("AQL: unexpected '" + tokens[pos].text + "' after RETURN");
                    return rows.Select(result).ToList();
                }
                else throw new FormatException("AQL: unexpected '" + (pos < tokens.Count ? tokens[pos].text : "end") + "'");
            }
        }

        int ParseCount() => (int)ParseOperand()(null).Value<double>();

        Func<JToken, JToken> ParseOr()
        {
            var left = ParseAnd();
            while (Accept("OR") || Accept("||"))
            {
                var l = left; var r = ParseAnd();
                left = d => new JValue(Truthy(l(d)) || Truthy(r(d)));
            }
            return left;
        }

        Func<JToken, JToken> ParseAnd()
        {
            var left = ParseNot();
            while (Accept("AND") || Accept("&&"))
            {
                var l = left; var r = ParseNot();
                left = d => new JValue(Truthy(l(d)) && Truthy(r(d)));
            }
            return left;
        }

        Func<JToken, JToken> ParseNot()
        {
            if (Accept("NOT") || Accept("!"))
            {
                var inner = ParseNot();
                return d => new JValue(!Truthy(inner(d)));
            }
            return ParseComparison();
        }

        Func<JToken, JToken> ParseComparison()
        {
            var left = ParseOperand();
            string[] ops = { "==", "!=", "<", ">", "<=", ">=" };
            if (pos < tokens.Count && tokens[pos].kind == "op" && ops.Contains(tokens[pos].text))
            {
                string op = Next().text;
                var right = ParseOperand();
                return d =>
                {
                    int c = Compare(left(d), right(d));
                    bool r = op == "==" ? c == 0 : op == "!=" ? c != 0 : op == "<" ? c < 0 : op == ">" ? c > 0 : op == "<=" ? c <= 0 : c >= 0;
                    return new JValue(r);
                };
            }
            return left;
        }

        Func<JToken, JToken> ParseOperand()
        {
            var (kind, text) = Next();
            if (kind == "op" && text == "(")
            {
                var inner = ParseOr();
                Expect(")");
                return inner;
            }
            if (kind == "op" && text == "-")
            {
                var inner = ParseOperand();
                return d => new JValue(-inner(d).Value<double>());
            }
            if (kind == "str")
            {
                var value = new JValue(Regex.Unescape(text.Substring(1, text.Length - 2)));
                return d => value;
            }
            if (kind == "num")
            {
                var value = new JValue(double.Parse(text, CultureInfo.InvariantCulture));
                return d => value;
            }
            if (kind == "word")
            {
                switch (text.ToUpperInvariant())
                {
                    case "TRUE": return d => new JValue(true);
                    case "FALSE": return d => new JValue(false);
                    case "NULL": return d => JValue.CreateNull();
                }
                if (text != variable) throw new FormatException("AQL: unknown name '" + text + "'");
                var path = new List<string>();
                while (Accept(".")) path.Add(Next().text);
                return d =>
                {
                    JToken value = d;
                    foreach (string field in path) value = (value as JObject)?[field];
                    return value ?? JValue.CreateNull();
                };
            }
            throw new FormatException("AQL: unexpected '" + text + "'");
        }

        static bool Truthy(JToken v)
        {
            switch (v.Type)
            {
                case JTokenType.Null: case JTokenType.Undefined: return false;
                case JTokenType.Boolean: return v.Value<bool>();
                case JTokenType.Integer: case JTokenType.Float: return v.Value<double>() != 0;
                case JTokenType.String: return v.Value<string>().Length > 0;
                default: return true;
            }
        }

        /// <summary>ArangoDB's order: null &lt; bool &lt; number &lt; string &lt; array &lt; object.</summary>
        static int Compare(JToken a, JToken b)
        {
            int ra = Rank(a), rb = Rank(b);
            if (ra != rb) return ra.CompareTo(rb);
            switch (ra)
            {
                case 0: return 0;
                case 1: return a.Value<bool>().CompareTo(b.Value<bool>());
                case 2: return a.Value<double>().CompareTo(b.Value<double>());
                case 3: return string.CompareOrdinal(a.Value<string>(), b.Value<string>());
                // Arrays or objects that differ are ordered here by their JSON text, while
                // ArangoDB compares arrays element by element and objects by their attributes.
                default: return JToken.DeepEquals(a, b) ? 0 : string.CompareOrdinal(a.ToString(), b.ToString());
            }
        }

        static int Rank(JToken v)
        {
            switch (v.Type)
            {
                case JTokenType.Null: case JTokenType.Undefined: return 0;
                case JTokenType.Boolean: return 1;
                case JTokenType.Integer: case JTokenType.Float: return 2;
                case JTokenType.Array: return 4;
                case JTokenType.Object: return 5;
                default: return 3;
            }
        }

        (string kind, string text) Next()
        {
            if (pos >= tokens.Count) throw new FormatException("AQL: query ends too early");
            return tokens[pos++];
        }

        bool Accept(string text)
        {
            if (pos < tokens.Count && string.Equals(tokens[pos].text, text, tokens[pos].kind == "word" ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal))
            {
                pos++;
                return true;
            }
            return false;
        }

        void Expect(string text)
        {
            if (!Accept(text)) throw new FormatException("AQL: expected " + text);
        }
    }
}
