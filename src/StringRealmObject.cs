using System;
using PropertyChanged;
using Realms;
using Realms.Weaving;
using MongoDB.Bson;

/// <summary>
/// Realm wrapper for a single string, mapped to StringUnisaveObject for cloud saves.
/// </summary>
[Preserve(AllMembers = true, Conditional = false)]
[Woven(typeof(StringRealmObject.RealmHelper))]
[Serializable]
public class StringRealmObject : RealmObject, IEntityMapper<StringUnisaveObject>
{
    [MapTo("_id")]
    [PrimaryKey, DoNotNotify, Preserve]
    public ObjectId key { get; set; } = ObjectId.GenerateNewId();

    [MapTo("value")]
    [DoNotNotify, Preserve]
    public string value { get; set; }

    private class RealmHelper : IRealmObjectHelper
    {
        [Preserve]
        public void CopyToRealm(IRealmObjectBase instance, bool update, bool skipDefaults)
        {
            var obj = (StringRealmObject)instance;
            if (!skipDefaults || obj.value != default(string)) {
                obj.value = obj.value;
            }
        }

        public IRealmObjectBase CreateInstance()
        {
            return new StringRealmObject();
        }

        public ManagedAccessor CreateAccessor()
        {
            return null;
        }

        [Preserve]
        public bool TryGetPrimaryKeyValue(IRealmObjectBase instance, out RealmValue value)
        {
            value = ((StringRealmObject)instance).key;
            return true;
        }
    }

    [Preserve]
    public StringRealmObject()
    {
    }

    public void MapFromEntity(StringUnisaveObject e)
    {
        // A key that doesn't parse as an ObjectId gets a new one, so that record takes a different
        // identity than its entity.
        key = ObjectId.TryParse(e.key, out ObjectId parsedKey) ? parsedKey : ObjectId.GenerateNewId();
        value = e.value;
    }

    public StringUnisaveObject ToEntity() => new StringUnisaveObject
    {
        key = key.ToString(),
        value = value,
    };
}
