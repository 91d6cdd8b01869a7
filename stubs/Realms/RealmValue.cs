// Replacement for the Realm .NET SDK: RealmValue, a value of any type the database stores.
using System;
using System.Globalization;
using MongoDB.Bson;

namespace Realms
{
    public readonly struct RealmValue
    {
        private readonly object _value;

        private RealmValue(object value) { _value = value; }

        public static RealmValue Null => default;

        /// <summary>The boxed value (null for Null).</summary>
        public object AsAny() => _value;

        internal static RealmValue From(object value) => value is RealmValue rv ? rv : new RealmValue(value);

        public static implicit operator RealmValue(string value) => new RealmValue(value);
        public static implicit operator RealmValue(bool value) => new RealmValue(value);
        public static implicit operator RealmValue(int value) => new RealmValue(value);
        public static implicit operator RealmValue(DateTimeOffset value) => new RealmValue(value);
        public static implicit operator RealmValue(ObjectId value) => new RealmValue(value);

        /// <summary>
        /// Any stored value converts to its text here, while Realm throws when the value is not a
        /// string.
        /// </summary>
        public static explicit operator string(RealmValue value) => value._value?.ToString();
        public static explicit operator bool(RealmValue value) => Convert.ToBoolean(value.Required());
        public static explicit operator int(RealmValue value) => Convert.ToInt32(value.Required(), CultureInfo.InvariantCulture);
        public static explicit operator ObjectId(RealmValue value) => value.Required() is ObjectId id ? id : ObjectId.Parse(value._value.ToString());
        public static explicit operator DateTimeOffset(RealmValue value) => (DateTimeOffset)value.Required();

        private object Required() => _value ?? throw new InvalidCastException("Can't cast a null RealmValue to a non-nullable type.");

        public override string ToString() => _value?.ToString() ?? "<null>";
    }
}
