// Replacement for the Realm .NET SDK: what the replacement learns by reflection about each model class.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using MongoDB.Bson;
using Newtonsoft.Json.Linq;
using Realms.Weaving;

namespace Realms
{
    /// <summary>One stored property of a model class.</summary>
    internal sealed class PropInfo
    {
        public PropertyInfo Property;
        public string Column;               // name in the database: [MapTo] or the property name
        public Type ElementType;            // element type of a list property, else null
        public FieldInfo BackingField;      // compiler backing field of an auto-property, if any

        public bool IsList => ElementType != null;
        public bool IsLink => ElementType == null && typeof(RealmObjectBase).IsAssignableFrom(Property.PropertyType);
        public bool HoldsObjects => IsLink || (IsList && typeof(RealmObjectBase).IsAssignableFrom(ElementType));

        public object Get(object obj) => Property.GetValue(obj);

        public void Set(object obj, object value)
        {
            if (Property.SetMethod != null) Property.SetValue(obj, value);
            else BackingField?.SetValue(obj, value);
        }
    }

    /// <summary>The stored properties, primary key and weaver helper of one model class.</summary>
    internal sealed class ClassInfo
    {
        private static readonly ConcurrentDictionary<Type, ClassInfo> Cache = new ConcurrentDictionary<Type, ClassInfo>();

        public readonly Type Type;
        public readonly List<PropInfo> Props = new List<PropInfo>();
        public readonly PropInfo PrimaryKey;
        public readonly IRealmObjectHelper Helper;
        private readonly Dictionary<string, PropInfo> _byName = new Dictionary<string, PropInfo>();

        public static ClassInfo Of(Type type) => Cache.GetOrAdd(type, t => new ClassInfo(t));

        private ClassInfo(Type type)
        {
            Type = type;
            var woven = type.GetCustomAttribute<WovenAttribute>();
            if (woven != null) Helper = (IRealmObjectHelper)Activator.CreateInstance(woven.HelperType, true);

            foreach (var p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (p.DeclaringType == typeof(RealmObjectBase) || p.DeclaringType == typeof(RealmObject)) continue;
                if (p.GetMethod == null || p.GetIndexParameters().Length > 0 || p.IsDefined(typeof(IgnoredAttribute))) continue;
                // The weaver stores auto-properties and the properties it marked; computed properties stay out.
                var field = BackingFieldOf(type, p.Name);
                bool stored = field != null || p.IsDefined(typeof(WovenPropertyAttribute)) || p.IsDefined(typeof(MapToAttribute))
                              || p.IsDefined(typeof(PrimaryKeyAttribute));
                var element = ListElementType(p.PropertyType);
                bool storable = element != null ? IsStorable(element) : p.SetMethod != null && IsStorable(p.PropertyType);
                if (!stored || !storable || _byName.ContainsKey(p.Name)) continue;

                var info = new PropInfo
                {
                    Property = p,
                    Column = p.GetCustomAttribute<MapToAttribute>()?.Mapping ?? p.Name,
                    ElementType = element,
                    BackingField = field,
                };
                Props.Add(info);
                _byName[p.Name] = info;
                _byName[info.Column] = info;
                if (p.IsDefined(typeof(PrimaryKeyAttribute))) PrimaryKey = info;
            }
        }

        /// <summary>The stored property with this C# or database name, or null.</summary>
        public PropInfo Find(string name) => _byName.TryGetValue(name, out var p) ? p : null;

        public object DefaultFor(string name)
        {
            var type = Find(name)?.Property.PropertyType;
            return type != null && type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
        }

        public RealmObjectBase CreateInstance() =>
            (RealmObjectBase)Helper?.CreateInstance() ?? (RealmObjectBase)Activator.CreateInstance(Type, true);

        /// <summary>Gives get-only list auto-properties a list, as the weaver does for new objects.</summary>
        public void InitLists(RealmObjectBase obj)
        {
            foreach (var p in Props)
            {
                if (p.IsList && p.BackingField != null && p.BackingField.GetValue(obj) == null)
                    p.BackingField.SetValue(obj, NewList(p.ElementType, obj, null));
            }
        }

        public static IRealmList NewList(Type elementType, RealmObjectBase owner, System.Collections.IEnumerable items) =>
            (IRealmList)Activator.CreateInstance(typeof(RealmList<>).MakeGenericType(elementType), owner, items);

        private static FieldInfo BackingFieldOf(Type type, string name)
        {
            for (var t = type; t != null && t != typeof(RealmObjectBase); t = t.BaseType)
            {
                var f = t.GetField("<" + name + ">k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            return null;
        }

        private static Type ListElementType(Type t) =>
            t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IList<>) ? t.GetGenericArguments()[0] : null;

        private static bool IsStorable(Type t)
        {
            t = Nullable.GetUnderlyingType(t) ?? t;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTimeOffset)
                   || t == typeof(DateTime) || t == typeof(ObjectId) || t == typeof(Guid) || t == typeof(byte[])
                   || typeof(RealmObjectBase).IsAssignableFrom(t);
        }
    }

    /// <summary>Converts stored values to and from JSON, and compares key values.</summary>
    internal static class Values
    {
        public static JToken ToJson(object v)
        {
            switch (v)
            {
                case null: return JValue.CreateNull();
                case RealmObjectBase o: return new JValue(o.RowId);
                case ObjectId id: return new JValue(id.ToString());
                case DateTimeOffset d: return new JValue(d.ToString("o", CultureInfo.InvariantCulture));
                case DateTime d: return new JValue(d.ToString("o", CultureInfo.InvariantCulture));
                case byte[] b: return new JValue(Convert.ToBase64String(b));
                case Guid g: return new JValue(g.ToString());
                case decimal m: return new JValue(m.ToString(CultureInfo.InvariantCulture));
                case Enum e: return new JValue(Convert.ToInt64(e, CultureInfo.InvariantCulture));
                default: return new JValue(v);
            }
        }

        public static object FromJson(JToken token, Type type)
        {
            var t = Nullable.GetUnderlyingType(type) ?? type;
            if (token == null || token.Type == JTokenType.Null)
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            var s = token.ToString();
            if (t == typeof(ObjectId)) return ObjectId.Parse(s);
            if (t == typeof(DateTimeOffset)) return DateTimeOffset.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (t == typeof(DateTime)) return DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (t == typeof(byte[])) return Convert.FromBase64String(s);
            if (t == typeof(Guid)) return Guid.Parse(s);
            if (t == typeof(decimal)) return decimal.Parse(s, CultureInfo.InvariantCulture);
            if (t.IsEnum) return Enum.ToObject(t, token.Value<long>());
            return Convert.ChangeType(((JValue)token).Value, t, CultureInfo.InvariantCulture);
        }

        /// <summary>Whether a stored key equals a looked-up key (numbers compare by value, ObjectId against its text).</summary>
        public static bool KeyEquals(object stored, object key)
        {
            if (stored == null || key == null) return stored == null && key == null;
            if (IsInteger(stored) && IsInteger(key)) return Convert.ToInt64(stored) == Convert.ToInt64(key);
            if (stored is ObjectId && key is string s) return stored.ToString() == s;
            return stored.Equals(key);
        }

        public static bool IsInteger(object v) => v is int || v is long || v is short || v is byte || v is sbyte || v is uint || v is ushort;
    }
}
