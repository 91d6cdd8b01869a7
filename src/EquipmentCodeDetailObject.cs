using MongoDB.Bson;
using PropertyChanged;
using Realms;
using System;
using UnityEngine;

/// <summary>
/// Realm model for an equipment code with sync flags; each property reads the Realm store when
/// managed and a backing field otherwise.
/// </summary>
[RealmTracked(false)]
public class EquipmentCodeDetailObject : RealmObject, ITracked, IEntityMapper<EquipmentCodeDetailEntity> {
    /// <summary>
    /// Parameterless constructor kept for Realm, which builds objects through it.
    /// </summary>
    [Preserve] public EquipmentCodeDetailObject() { }

    [PrimaryKey, MapTo("_id"), PropertyChanged.DoNotNotify]
    public ObjectId ID {
        get {
            if (IsManaged) {
                return (ObjectId)GetValue("_id");
            } else {
                return _ID;
            }
        }
        set {
            if (IsManaged) {
                // SetValueUnique is the setter for the primary key; use it instead of SetValue on
                // this field.
                SetValueUnique("_id", value);
            } else {
                _ID = value;
                RaisePropertyChanged(nameof(ID));
            }
        }
    }
    /// <summary>
    /// Every new unmanaged instance gets a fresh id unless one is mapped in.
    /// </summary>
    private ObjectId _ID = ObjectId.GenerateNewId();

    [MapTo("originator"), PropertyChanged.DoNotNotify]
    public string orginator {
        get {
            if (IsManaged) {
                return (string)GetValue("originator");
            } else {
                return _orginator;
            }
        }
        set {
            if (IsManaged) {
                SetValue("originator", value);
            } else {
                _orginator = value;
                RaisePropertyChanged(nameof(orginator));
            }
        }
    }
    private string _orginator;

    [MapTo("isSynced"), PropertyChanged.DoNotNotify]
    public bool isSynced {
        get {
            if (IsManaged) {
                // The property name is used as the stored key, so renaming the property changes
                // the stored field name too.
                return (bool)GetValue(nameof(isSynced));
            } else {
                return _isSynced;
            }
        }
        set {
            if (IsManaged) {
                SetValue(nameof(isSynced), value);
            } else {
                _isSynced = value;
                RaisePropertyChanged(nameof(isSynced));
            }
        }
    }
    private bool _isSynced;

    [MapTo("lastModifiedOffset"), PropertyChanged.DoNotNotify]
    public DateTimeOffset lastModifiedOffset {
        get {
            if (IsManaged) {
                return ((DateTimeOffset)GetValue(nameof(lastModifiedOffset)));
            } else {
                return _lastModifiedOffset;
            }
        }
        set {
            if (IsManaged) {
                SetValue(nameof(lastModifiedOffset), value);
            } else {
                _lastModifiedOffset = value;
                RaisePropertyChanged(nameof(lastModifiedOffset));
            }
        }
    }

    /// <summary>
    /// Not stored; it reads and writes lastModifiedOffset.
    /// </summary>
    [Ignored]
    public DateTime lastModified {
        get {
            // Always returns the UTC instant, whatever offset was stored.
            return lastModifiedOffset.UtcDateTime;
        }
        // The incoming value is given a zero offset; a local-time DateTime is first converted
        // to UTC, other kinds keep their clock reading and are read back as UTC.
        set { lastModifiedOffset = new DateTimeOffset(value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value, System.TimeSpan.Zero); }
    }
    private DateTimeOffset _lastModifiedOffset;

    /// <summary>
    /// Sync id is the ObjectId's string form; setting it is ignored.
    /// </summary>
    string ITracked.id {
        get { return ID.ToString(); }
        set { }
    }

    public EquipmentCodeDetailEntity ToEntity() {
        return new EquipmentCodeDetailEntity {
            id = ID.ToString(),
            orginator = orginator,
            isSynced = isSynced,
            lastModified = lastModified,
            calibrationTypeString = calibrationTypeString,
            description = description,
            defaultCalibrationCount = defaultCalibrationCount,
            equipmentCode = equipmentCode
        };
    }

    /// <summary>
    /// Builds an unmanaged copy from a remote entity through the default constructor, so the
    /// generated id is overwritten when the entity's id parses.
    /// </summary>
    public EquipmentCodeDetailObject(EquipmentCodeDetailEntity remoteEntity) : this() {
        this.MapFromEntity(remoteEntity);
    }

    public void MapFromEntity(EquipmentCodeDetailEntity remoteEntity) {
        // Never read.
        Realm RealmInstance = InspecRealm.instance.CurrentRealm;

        ObjectId parsedId;
        // When the remote id does not parse, the error is logged and the current id is kept.
        if (ObjectId.TryParse(remoteEntity.id, out parsedId)) {
            this.ID = parsedId;
        } else {
            Debug.LogError("EquipmentCodeDetailObject.MapFromEntity: invalid ID '" + remoteEntity.id + "'");
        }

        this.orginator = remoteEntity.orginator;
        this.isSynced = remoteEntity.isSynced;
        this.lastModified = remoteEntity.lastModified;
        this.calibrationTypeString = remoteEntity.calibrationTypeString;
        this.description = remoteEntity.description;
        this.defaultCalibrationCount = remoteEntity.defaultCalibrationCount;
        this.equipmentCode = remoteEntity.equipmentCode;
    }

    [MapTo("calibrationType"), PropertyChanged.DoNotNotify]
    public string calibrationTypeString {
        get {
            if (IsManaged) {
                return (string)GetValue("calibrationType");
            } else {
                return _calibrationTypeString;
            }
        }
        set {
            if (IsManaged) {
                SetValue("calibrationType", value);
            } else {
                _calibrationTypeString = value;
                RaisePropertyChanged(nameof(calibrationTypeString));
            }
        }
    }
    private string _calibrationTypeString;

    [Ignored]
    public CalibrationModesTypes CalibrationTypeEnum {
        get {
            CalibrationModesTypes v;
            // Any null, empty or unknown text reads back as transmitter.
            if (!Enum.TryParse(calibrationTypeString, out v)) {
                return CalibrationModesTypes.transmitter;
            }
            return v;
        }
        set {
            calibrationTypeString = value.ToString();
        }
    }

    [MapTo("description"), PropertyChanged.DoNotNotify]
    public string description {
        get {
            if (IsManaged) {
                return (string)GetValue(nameof(description));
            } else {
                return _description;
            }
        }
        set {
            if (IsManaged) {
                SetValue(nameof(description), value);
            } else {
                _description = value;
                RaisePropertyChanged(nameof(description));
            }
        }
    }
    private string _description;

    /// <summary>
    /// The stored key is spelled "defaultcalibrationCount" and must stay as written to match
    /// existing data.
    /// </summary>
    [MapTo("defaultcalibrationCount"), PropertyChanged.DoNotNotify]
    public int defaultCalibrationCount {
        get {
            if (IsManaged) {
                return (int)GetValue("defaultcalibrationCount");
            } else {
                return _defaultCalibrationCount;
            }
        }
        set {
            if (IsManaged) {
                SetValue("defaultcalibrationCount", value);
            } else {
                _defaultCalibrationCount = value;
                RaisePropertyChanged(nameof(defaultCalibrationCount));
            }
        }
    }
    private int _defaultCalibrationCount;

    [MapTo("equipmentCode"), PropertyChanged.DoNotNotify]
    public string equipmentCode {
        get {
            if (IsManaged) {
                return (string)GetValue(nameof(equipmentCode));
            } else {
                return _equipmentCode;
            }
        }
        set {
            if (IsManaged) {
                SetValue(nameof(equipmentCode), value);
            } else {
                _equipmentCode = value;
                RaisePropertyChanged(nameof(equipmentCode));
            }
        }
    }
    private string _equipmentCode;
}
