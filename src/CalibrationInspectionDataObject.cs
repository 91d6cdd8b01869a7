using MongoDB.Bson;
using PropertyChanged;
using Realms;
using Realms.Weaving;
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Realm-woven record of one calibration inspection checklist; each bool is the outcome of one
/// checklist item.
/// </summary>
[System.Serializable]
[RealmTracked(false)]
[Preserve(AllMembers = true, Conditional = false)]
[Woven(typeof(CalibrationInspectionDataObject.RealmHelper))]
public class CalibrationInspectionDataObject : RealmObject, IExportableData, ITracked, IEntityMapper<CalibrationInspectionDataEntity>
{
    private string _orginator;
    private bool _isSynced;
    private DateTimeOffset _lastModifiedOffset;
    private bool _inspectionPhysicalCondition;
    private bool _inspectionOperationRangeCorrect;
    private bool _supplySettingsCorrect;
    private bool _hazardousAreaDossierUpdated;
    private bool _airElectricalConnectionsOK;
    private bool _tagCorrectAndReadable;
    private bool _indicatorRangeCorrect;
    /// <summary>
    /// A new ObjectId is generated up front so an unmanaged record already has a unique primary
    /// key.
    /// </summary>
    private ObjectId _key = ObjectId.GenerateNewId();

    [MapTo("originator")]
    [DoNotNotify]
    [Preserve]
    [WovenProperty]
    public string orginator
    {
        // The stored column is "originator"; only the C# property keeps the misspelling, so
        // changing MapTo would break existing data.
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
    /// Not stored; exposes lastModifiedOffset as UTC. Setting assumes UTC with zero offset, so a
    /// Local-kind DateTime would throw in the DateTimeOffset constructor.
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
            // SetValueUnique is required for the primary key column instead of SetValue.
            SetValueUnique("_id", value);
        }
    }
    /// <summary>
    /// Derived from key; assigning it has no effect.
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

    /// <summary>
    /// Each checklist item below follows the same pattern: a backing field while unmanaged, the
    /// named realm column once managed.
    /// </summary>
    [MapTo("inspectionPhysicalCondition")]
    [DoNotNotify]
    [Preserve]
    [WovenProperty]
    public bool inspectionPhysicalCondition
    {
        get
        {
            if (IsManaged)
            {
                return (bool)GetValue("inspectionPhysicalCondition");
            }
            return _inspectionPhysicalCondition;
        }
        set
        {
            if (!IsManaged)
            {
                _inspectionPhysicalCondition = value;
                RaisePropertyChanged("inspectionPhysicalCondition");
                return;
            }
            SetValue("inspectionPhysicalCondition", value);
        }
    }
    [MapTo("inspectionOperationRangeCorrect")]
    [DoNotNotify]
    [Preserve]
    [WovenProperty]
    public bool inspectionOperationRangeCorrect
    {
        get
        {
            if (IsManaged)
            {
                return (bool)GetValue("inspectionOperationRangeCorrect");
            }
            return _inspectionOperationRangeCorrect;
        }
        set
        {
            if (!IsManaged)
            {
                _inspectionOperationRangeCorrect = value;
                RaisePropertyChanged("inspectionOperationRangeCorrect");
                return;
            }
            SetValue("inspectionOperationRangeCorrect", value);
        }
    }
    [MapTo("supplySettingsCorrect")]
    [DoNotNotify]
    [Preserve]
    [WovenProperty]
    public bool supplySettingsCorrect
    {
        get
        {
            if (IsManaged)
            {
                return (bool)GetValue("supplySettingsCorrect");
            }
            return _supplySettingsCorrect;
        }
        set
        {
            if (!IsManaged)
            {
                _supplySettingsCorrect = value;
                RaisePropertyChanged("supplySettingsCorrect");
                return;
            }
            SetValue("supplySettingsCorrect", value);
        }
    }
    [MapTo("hazardousAreaDossierUpdated")]
    [DoNotNotify]
    [Preserve]
    [WovenProperty]
    public bool hazardousAreaDossierUpdated
    {
        get
        {
            if (IsManaged)
            {
                return (bool)GetValue("hazardousAreaDossierUpdated");
            }
            return _hazardousAreaDossierUpdated;
        }
        set
        {
            if (!IsManaged)
            {
                _hazardousAreaDossierUpdated = value;
                RaisePropertyChanged("hazardousAreaDossierUpdated");
                return;
            }
            SetValue("hazardousAreaDossierUpdated", value);
        }
    }
    [MapTo("airElectricalConnectionsOK")]
    [DoNotNotify]
    [Preserve]
    [WovenProperty]
    public bool airElectricalConnectionsOK
    {
        get
        {
            if (IsManaged)
            {
                return (bool)GetValue("airElectricalConnectionsOK");
            }
            return _airElectricalConnectionsOK;
        }
        set
        {
            if (!IsManaged)
            {
                _airElectricalConnectionsOK = value;
                RaisePropertyChanged("airElectricalConnectionsOK");
                return;
            }
            SetValue("airElectricalConnectionsOK", value);
        }
    }
    [MapTo("tagCorrectAndReadable")]
    [DoNotNotify]
    [Preserve]
    [WovenProperty]
    public bool tagCorrectAndReadable
    {
        get
        {
            if (IsManaged)
            {
                return (bool)GetValue("tagCorrectAndReadable");
            }
            return _tagCorrectAndReadable;
        }
        set
        {
            if (!IsManaged)
            {
                _tagCorrectAndReadable = value;
                RaisePropertyChanged("tagCorrectAndReadable");
                return;
            }
            SetValue("tagCorrectAndReadable", value);
        }
    }
    [MapTo("indicatorRangeCorrect")]
    [DoNotNotify]
    [Preserve]
    [WovenProperty]
    public bool indicatorRangeCorrect
    {
        get
        {
            if (IsManaged)
            {
                return (bool)GetValue("indicatorRangeCorrect");
            }
            return _indicatorRangeCorrect;
        }
        set
        {
            if (!IsManaged)
            {
                _indicatorRangeCorrect = value;
                RaisePropertyChanged("indicatorRangeCorrect");
                return;
            }
            SetValue("indicatorRangeCorrect", value);
        }
    }

    [Preserve]
    public CalibrationInspectionDataObject()
    {

    }

    /// <summary>
    /// Reads the toggle states directly; every toggle reference on the UI must be assigned or this
    /// throws.
    /// </summary>
    public CalibrationInspectionDataObject(CalibrationInspectionUI calibrationInspectionUI)
    {
        inspectionPhysicalCondition = calibrationInspectionUI.inspectionPhysicalCondition.isOn;
        inspectionOperationRangeCorrect = calibrationInspectionUI.inspectionOperationRangeCorrect.isOn;
        supplySettingsCorrect = calibrationInspectionUI.supplySettingsCorrect.isOn;
        hazardousAreaDossierUpdated = calibrationInspectionUI.hazardousAreaDossierUpdated.isOn;
        airElectricalConnectionsOK = calibrationInspectionUI.airElectricalConnectionsOK.isOn;
        tagCorrectAndReadable = calibrationInspectionUI.tagCorrectAndReadable.isOn;
        indicatorRangeCorrect = calibrationInspectionUI.indicatorRangeCorrect.isOn;
    }

    /// <summary>
    /// Looks the name up as a public property first, then as a public field. A bool yields "True"
    /// or "False". An unknown name logs an error and returns null.
    /// </summary>
    public string GetFieldValue(string fieldName)
    {
        PropertyInfo propertyInfo = this.GetType().GetProperty(fieldName, BindingFlags.Instance | BindingFlags.Public);
        if (propertyInfo != null)
        {
            object value = propertyInfo.GetValue(this);
            if (value != null)
            {
                return value.ToString();
            }
        }

        FieldInfo fieldInfo = this.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.Public);
        if (fieldInfo != null)
        {
            // A null field value gives null, as an unknown name does.
            return fieldInfo.GetValue(this)?.ToString();
        }

        Debug.LogError("Wsa not able to find field value for " + fieldName);
        return null;
    }

    public void MapFromEntity(CalibrationInspectionDataEntity remoteEntity)
    {
        // An unparsable id does not throw; the record receives a brand new key, so it will not
        // match the remote record it came from.
        key = ObjectId.TryParse(remoteEntity.id, out ObjectId objId) ? objId : ObjectId.GenerateNewId();
        orginator = remoteEntity.orginator;
        isSynced = remoteEntity.isSynced;
        // Goes through the UTC setter, so the remote time is stored with zero offset.
        lastModified = remoteEntity.lastModified;
        inspectionPhysicalCondition = remoteEntity.inspectionPhysicalCondition;
        inspectionOperationRangeCorrect = remoteEntity.inspectionOperationRangeCorrect;
        supplySettingsCorrect = remoteEntity.supplySettingsCorrect;
        hazardousAreaDossierUpdated = remoteEntity.hazardousAreaDossierUpdated;
        airElectricalConnectionsOK = remoteEntity.airElectricalConnectionsOK;
        tagCorrectAndReadable = remoteEntity.tagCorrectAndReadable;
        indicatorRangeCorrect = remoteEntity.indicatorRangeCorrect;
    }

    public CalibrationInspectionDataEntity ToEntity()
    {
        CalibrationInspectionDataEntity remoteEntity = new CalibrationInspectionDataEntity();
        remoteEntity.id = key.ToString();
        remoteEntity.orginator = orginator;
        remoteEntity.isSynced = isSynced;
        remoteEntity.lastModified = lastModified;
        remoteEntity.inspectionPhysicalCondition = inspectionPhysicalCondition;
        remoteEntity.inspectionOperationRangeCorrect = inspectionOperationRangeCorrect;
        remoteEntity.supplySettingsCorrect = supplySettingsCorrect;
        remoteEntity.hazardousAreaDossierUpdated = hazardousAreaDossierUpdated;
        remoteEntity.airElectricalConnectionsOK = airElectricalConnectionsOK;
        remoteEntity.tagCorrectAndReadable = tagCorrectAndReadable;
        remoteEntity.indicatorRangeCorrect = indicatorRangeCorrect;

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
            return new CalibrationInspectionDataObject();
        }

        public ManagedAccessor CreateAccessor()
        {
            return null;
        }

        /// <summary>
        /// Copies the unmanaged backing fields into the managed properties when the object is
        /// added. With skipDefaults, null strings and false flags are skipped and keep the stored
        /// defaults.
        /// </summary>
        [Preserve]
        public void CopyToRealm(IRealmObjectBase instance, bool update, bool skipDefaults)
        {
            CalibrationInspectionDataObject target = (CalibrationInspectionDataObject)instance;
            if (!skipDefaults || target._orginator != null)
            {
                target.orginator = target._orginator;
            }
            if (!skipDefaults || target._isSynced)
            {
                target.isSynced = target._isSynced;
            }
            // Copied unconditionally; this type has no null or false default to skip.
            target.lastModifiedOffset = target._lastModifiedOffset;
            if (!skipDefaults || target._inspectionPhysicalCondition)
            {
                target.inspectionPhysicalCondition = target._inspectionPhysicalCondition;
            }
            if (!skipDefaults || target._inspectionOperationRangeCorrect)
            {
                target.inspectionOperationRangeCorrect = target._inspectionOperationRangeCorrect;
            }
            if (!skipDefaults || target._supplySettingsCorrect)
            {
                target.supplySettingsCorrect = target._supplySettingsCorrect;
            }
            if (!skipDefaults || target._hazardousAreaDossierUpdated)
            {
                target.hazardousAreaDossierUpdated = target._hazardousAreaDossierUpdated;
            }
            if (!skipDefaults || target._airElectricalConnectionsOK)
            {
                target.airElectricalConnectionsOK = target._airElectricalConnectionsOK;
            }
            if (!skipDefaults || target._tagCorrectAndReadable)
            {
                target.tagCorrectAndReadable = target._tagCorrectAndReadable;
            }
            if (!skipDefaults || target._indicatorRangeCorrect)
            {
                target.indicatorRangeCorrect = target._indicatorRangeCorrect;
            }
        }

        [Preserve]
        public bool TryGetPrimaryKeyValue(IRealmObjectBase instance, out RealmValue value)
        {
            // Always succeeds, since every instance has a key assigned at construction.
            value = ((CalibrationInspectionDataObject)instance).key;
            return true;
        }
    }
}
