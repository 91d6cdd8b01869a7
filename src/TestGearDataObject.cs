using MongoDB.Bson;
using PropertyChanged;
using Realms;
using Realms.Weaving;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Realm-woven record listing which test equipment was used; each item is held as a
/// StringRealmObject so the list can be stored and synced.
/// </summary>
[RealmTracked(false)]
[Preserve(AllMembers = true, Conditional = false)]
[Woven(typeof(TestGearDataObject.RealmHelper))]
public class TestGearDataObject : RealmObject, IExportableData, ITracked, IEntityMapper<TestGearDataEntity>
{
    private string _orginator;
    private bool _isSynced;
    private DateTimeOffset _lastModifiedOffset;
    private IList<StringRealmObject> _usedTestGear;
    /// <summary>
    /// A fresh ObjectId is generated at construction, so every unmanaged instance already has a
    /// primary key before it is added to the realm.
    /// </summary>
    private ObjectId _key = ObjectId.GenerateNewId();

    [Preserve]
    public TestGearDataObject()
    {
    }

    [MapTo("originator")]
    [DoNotNotify]
    [Preserve]
    [WovenProperty]
    public string orginator
    {
        // While unmanaged, reads come from the backing field; once managed, they go to the stored
        // column named "originator", not the misspelled property name.
        get
        {
            if (IsManaged)
            {
                return (string)GetValue("originator");
            }
            return _orginator;
        }
        set
        {
            if (!IsManaged)
            {
                _orginator = value;
                RaisePropertyChanged("orginator");
                return;
            }
            SetValue("originator", value);
        }
    }
    [MapTo("isSynced")]
    [DoNotNotify]
    [Preserve]
    [WovenProperty]
    public bool isSynced
    {
        get
        {
            if (IsManaged)
            {
                return (bool)GetValue("isSynced");
            }
            return _isSynced;
        }
        set
        {
            if (!IsManaged)
            {
                _isSynced = value;
                RaisePropertyChanged("isSynced");
                return;
            }
            SetValue("isSynced", value);
        }
    }
    [MapTo("lastModifiedOffset")]
    [DoNotNotify]
    [Preserve]
    [WovenProperty]
    public DateTimeOffset lastModifiedOffset
    {
        get
        {
            if (IsManaged)
            {
                return (DateTimeOffset)GetValue("lastModifiedOffset");
            }
            return _lastModifiedOffset;
        }
        set
        {
            if (!IsManaged)
            {
                _lastModifiedOffset = value;
                RaisePropertyChanged("lastModifiedOffset");
                return;
            }
            SetValue("lastModifiedOffset", value);
        }
    }
    /// <summary>
    /// Not stored; this is a UTC view over lastModifiedOffset. Setting it treats the DateTime as
    /// UTC with zero offset, so a Local-kind value would throw in the DateTimeOffset constructor.
    /// </summary>
    [Ignored]
    public DateTime lastModified
    {
        get
        {
            return lastModifiedOffset.UtcDateTime;
        }
        set
        {
            lastModifiedOffset = new DateTimeOffset(value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value, TimeSpan.Zero);
        }
    }

    [PrimaryKey]
    [MapTo("_id")]
    [DoNotNotify]
    [Preserve]
    [WovenProperty]
    public ObjectId key
    {
        get
        {
            if (IsManaged)
            {
                return (ObjectId)GetValue("_id");
            }
            return _key;
        }
        set
        {
            if (!IsManaged)
            {
                _key = value;
                RaisePropertyChanged("key");
                return;
            }
            // SetValueUnique is used because this is the primary key column; the value must not
            // collide with another stored record.
            SetValueUnique("_id", value);
        }
    }
    /// <summary>
    /// The id is derived from the key; the setter ignores assignments, so the key can only be
    /// changed through key itself.
    /// </summary>
    string ITracked.id
    {
        get
        {
            return this.key.ToString();
        }
        set
        {
            // do nothing
        }
    }

    [MapTo("usedTestGear")]
    [Preserve]
    [WovenProperty]
    public IList<StringRealmObject> usedTestGear
    {
        // The list is fetched once and cached; CopyToRealm clears this cache so that, after the
        // object becomes managed, the next read returns the realm-backed list.
        get
        {
            if (_usedTestGear == null)
            {
                _usedTestGear = GetListValue<StringRealmObject>("usedTestGear");
            }
            return _usedTestGear;
        }
    }

	/// <summary>
	/// fieldName is ignored: this always returns every used gear value, one per line, in list
	/// order, and an empty string for an empty list.
	/// </summary>
	public string GetFieldValue(string fieldName)
	{
        StringBuilder test = new StringBuilder();

        foreach (StringRealmObject t in usedTestGear)
        {
            test.AppendLine(t.value);
        }

        return test.ToString();
	}

	/// <summary>
	/// Null entries from the UI list are skipped; empty strings are kept.
	/// </summary>
	public TestGearDataObject(TestGearUI gear)
	{
        foreach (string stringValue in gear.usedTestGear.Where(value => value != null))
        {
            usedTestGear.Add(new StringRealmObject { value = stringValue });
        }
    }

    public List<string> TestGearsSelected()
    {
        return usedTestGear.Select(g => g.value).ToList();
    }

    /// <summary>
    /// Throws if the entity id is not a valid ObjectId, unlike the calibration record, which
    /// generates a new key instead.
    /// </summary>
    public void MapFromEntity(TestGearDataEntity remoteEntity)
    {
        if (ObjectId.TryParse(remoteEntity.id, out ObjectId objId))
        {
            key = objId;
        }
        else
        {
            throw new Exception("Invalid TestGearDataEntity key.");
        }
        orginator = remoteEntity.orginator;
        isSynced = remoteEntity.isSynced;
        lastModified = remoteEntity.lastModified;

        // The list is replaced wholesale, so a null remote list leaves this record with no gear
        // rather than keeping the old items.
        usedTestGear.Clear();
        if (remoteEntity.usedTestGear != null)
        {
            foreach (var usedTestGearItem in remoteEntity.usedTestGear)
            {
                usedTestGear.Add(new StringRealmObject { value = usedTestGearItem.value });
            }
        }
    }

    public TestGearDataEntity ToEntity()
    {
        TestGearDataEntity remoteEntity = new TestGearDataEntity();
        remoteEntity.id = this.key.ToString();
        remoteEntity.lastModified = this.lastModified;
        remoteEntity.orginator = this.orginator;
        remoteEntity.isSynced = this.isSynced;
        // A freshly constructed entity is used, so the Clear branch only runs if the entity type
        // initializes its own list.
        if (remoteEntity.usedTestGear == null)
        {
            remoteEntity.usedTestGear = new List<StringUnisaveObject>();
        }
        else
        {
            remoteEntity.usedTestGear.Clear();
        }

        foreach (StringRealmObject test in this.usedTestGear)
        {
            // Each item's key is sent as its string form so the entity side carries the same
            // identity as the stored item.
            remoteEntity.usedTestGear.Add(new StringUnisaveObject { key = test.key.ToString(), value = test.value });
        }
        
        return remoteEntity;
    }

    private class RealmHelper : IRealmObjectHelper
    {
        [Preserve]
        public RealmHelper()
        {
        }

        public IRealmObjectBase CreateInstance()
        {
            return new TestGearDataObject();
        }

        public ManagedAccessor CreateAccessor()
        {
            return null;
        }

        /// <summary>
        /// Runs when an unmanaged object is added: it copies the backing fields into the now
        /// managed properties. With skipDefaults, null strings and false flags are not written,
        /// leaving the stored defaults.
        /// </summary>
        [Preserve]
        public void CopyToRealm(IRealmObjectBase instance, bool update, bool skipDefaults)
        {
            TestGearDataObject target = (TestGearDataObject)instance;
            if (!skipDefaults || target._orginator != null)
            {
                target.orginator = target._orginator;
            }
            if (!skipDefaults || target._isSynced)
            {
                target.isSynced = target._isSynced;
            }
            // Always copied, even under skipDefaults, since a DateTimeOffset has no null or false
            // default to skip.
            target.lastModifiedOffset = target._lastModifiedOffset;
            // The unmanaged list is taken before the cache is cleared, so usedTestGear then
            // resolves to the realm list that it is copied into.
            IList<StringRealmObject> unmanagedTestGear = target._usedTestGear;
            target._usedTestGear = null;
            Realms.CollectionExtensions.PopulateCollection(unmanagedTestGear, target.usedTestGear, update, skipDefaults);
        }

        [Preserve]
        public bool TryGetPrimaryKeyValue(IRealmObjectBase instance, out RealmValue value)
        {
            value = ((TestGearDataObject)instance).key;
            return true;
        }
    }
}
