using System;
using PropertyChanged;
using Realms;
using Realms.Weaving;

/// <summary>
/// Realm object holding test gear and inspection data for a calibration record, and mapped to and
/// from CalibrationSubObjectEntity for cloud saves.
/// </summary>
[Preserve(AllMembers = true, Conditional = false)]
[Woven(typeof(CalibrationSubObject.RealmHelper))]
public class CalibrationSubObject : RealmObject, ITracked, IEntityMapper<CalibrationSubObjectEntity>
{
    [MapTo("_id")]
    [PrimaryKey, DoNotNotify, Preserve]
    public string key{ get; set; } = Guid.NewGuid().ToString("N");

    /// <summary>
    /// The setter ignores writes, so the id always comes from key.
    /// </summary>
    string ITracked.id {
        get => key.ToString(); set { }
    }

    [MapTo("originator")]
    [DoNotNotify, Preserve]
    public string orginator { get; set; }

    [MapTo("isSynced")]
    [DoNotNotify, Preserve]
    public bool isSynced { get; set; }

    [MapTo("lastModifiedOffset")]
    [DoNotNotify, Preserve]
    public DateTimeOffset lastModifiedOffset { get; set; }

    [Ignored]
    public DateTime lastModified {
        get => lastModifiedOffset.UtcDateTime;
        // A DateTime is stored as an offset of zero. A local time is converted to UTC first;
        // otherwise its ticks are kept as UTC.
        set => lastModifiedOffset = new DateTimeOffset(value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value, TimeSpan.Zero);
    }

    [MapTo("testGearData")]
    [DoNotNotify, Preserve]
    public TestGearDataObject testGearData { get; set; }

    [MapTo("inspectionData")]
    [DoNotNotify, Preserve]
    public CalibrationInspectionDataObject inspectionData { get; set; }

    private class RealmHelper : IRealmObjectHelper
    {
        [Preserve]
        public void CopyToRealm(IRealmObjectBase instance, bool update, bool skipDefaults)
        {
            var obj = (CalibrationSubObject)instance;
            if (!skipDefaults || obj.orginator != default(string)) {
                obj.orginator = obj.orginator;
            }
            if (!skipDefaults || obj.isSynced != default(bool)) {
                obj.isSynced = obj.isSynced;
            }
            obj.lastModifiedOffset = obj.lastModifiedOffset;
            // Linked objects are added to the Realm before the links are assigned, so that the
            // links point at managed objects.
            if (obj.testGearData != null)
            {
                obj.Realm.Add(obj.testGearData, update);
            }
            obj.testGearData = obj.testGearData;
            if (obj.inspectionData != null)
            {
                obj.Realm.Add(obj.inspectionData, update);
            }
            obj.inspectionData = obj.inspectionData;

        }

        public IRealmObjectBase CreateInstance()
        {
            return new CalibrationSubObject();
        }

        public ManagedAccessor CreateAccessor()
        {
            return null;
        }

        [Preserve]
        public bool TryGetPrimaryKeyValue(IRealmObjectBase instance, out RealmValue value)
        {
            value = ((CalibrationSubObject)instance).key;
            return true;
        }
    }

    [Preserve]
    public CalibrationSubObject()
    {
    }

    /// <summary>
    /// Shares the same linked objects rather than copying them. The new instance gets a new key and
    /// no originator or sync flag.
    /// </summary>
    public CalibrationSubObject(CalibrationSubObject calibrationSubpanelData)
    {
        testGearData = calibrationSubpanelData.testGearData;
        inspectionData = calibrationSubpanelData.inspectionData;
    }
    public CalibrationSubObject(CalibrationInspectionUI calibrationUI, TestGearUI testGearUI)
    {
        testGearData = new TestGearDataObject(testGearUI);
        inspectionData = new CalibrationInspectionDataObject(calibrationUI);
    }

    public void MapFromEntity(CalibrationSubObjectEntity e)
    {
        key = e.id;
        orginator = e.orginator;
        isSynced = e.isSynced;
        lastModified = e.lastModified;
        // Null links stay null; otherwise an existing object is resolved or a new one created
        // through Util.
        testGearData = e.testGearData == null ? null : Util.ResolveOrCreate<TestGearDataObject, TestGearDataEntity>(e.testGearData);
        inspectionData = e.inspectionData == null ? null : Util.ResolveOrCreate<CalibrationInspectionDataObject, CalibrationInspectionDataEntity>(e.inspectionData);
    }

    public CalibrationSubObjectEntity ToEntity() => new CalibrationSubObjectEntity
    {
        id = key.ToString(),
        orginator = orginator,
        isSynced = isSynced,
        lastModified = lastModified,
        testGearData = testGearData?.ToEntity(),
        inspectionData = inspectionData?.ToEntity(),
    };
}
