using System.Collections.Generic;
using System.Linq;
using Realms;
using PropertyChanged;
using MongoDB.Bson;
/// <summary>
/// Scalar properties pass through to baseData, so replacing baseData changes what orginator,
/// isSynced, lastModified and Date return.
/// </summary>
[RealmTracked(false)]
public class CheckSheetWindowPair : RealmObject, ICheckSheetCommonObject, IEntityMapper<CheckSheetWindowPairEntity>
{
    [PrimaryKey]
    [MapTo("_id"), DoNotNotify]
    public ObjectId ID { get; set; } = ObjectId.GenerateNewId();
    /// <summary>
    /// The setter ignores its value; through ITracked the id is read-only, and ID changes only via
    /// its own setter or MapFromEntity.
    /// </summary>
    string ITracked.id { get => ID.ToString(); set { } }

    [MapTo("setLink"), DoNotNotify]
    public string linkingID { get; set; }

    [MapTo("originator")]
    public string orginator { get => baseData.orginator; set => baseData.orginator = value; }

    [MapTo("isSynced")]
    public bool isSynced { get => baseData.isSynced; set => baseData.isSynced = value; }

    [Ignored]
    public System.DateTime lastModified { get => baseData.lastModified; set => baseData.lastModified = value; }


    [MapTo("baseData"), DoNotNotify]
    public ChecksheetBaseData baseData { get; set; } = new ChecksheetBaseData();

    public System.DateTimeOffset Date { get => baseData.date; set => baseData.date = value; }

    #region Repeat ChecksheetBaseData

    public string HumanReadableName()
    {
        return "Checksheet";
    }
    #endregion

    #region Repeat Mongo Data
    [MapTo("signeeWitness"), DoNotNotify]
    public SigneeDetail signeeWitness { get; set; }

    [MapTo("signeeThirdPartyInspector"), DoNotNotify]
    public SigneeDetail signeeThirdPartyInspector { get; set; }

    [MapTo("inspectionSheetType"), DoNotNotify]
    public string sheetType { get; set; }
    [MapTo("columnValues")]
    public IList<DataColumn> columnValues { get; }
    #endregion

    #region Constructors
    public CheckSheetWindowPair() : base() { }
    #endregion

    #region Entity Mapping
    public void MapFromEntity(CheckSheetWindowPairEntity e)
    {
        linkingID = e.linkingID;

        // These write into the current baseData. If e.baseData is set, the object resolved below
        // replaces it, so the resolved object's own values win.
        orginator = e.orginator;
        isSynced = e.isSynced;
        lastModified = e.lastModified;

        ObjectId id;
        // A null or unparsable id gets a fresh one, so such an entity does not keep its id across
        // a round trip.
        ID = (ObjectId.TryParse(e.id, out id)) ? id : ObjectId.GenerateNewId();
        // With no baseData in the entity, the existing baseData and the values written above stay.
        if (e.baseData != null)
            baseData = Util.ResolveOrCreate<ChecksheetBaseData, ChecksheetBaseDataEntity>(e.baseData);

        signeeWitness = e.signeeWitness != null ? Util.ResolveOrCreate<SigneeDetail, SigneeDetailEntity>(e.signeeWitness) : null;
        signeeThirdPartyInspector = e.signeeThirdPartyInspector != null ? Util.ResolveOrCreate<SigneeDetail, SigneeDetailEntity>(e.signeeThirdPartyInspector) : null;
        sheetType = e.sheetType;

        // Cleared first so mapping replaces the rows instead of appending. A null entity list
        // leaves no rows.
        columnValues.Clear();
        if (e.columnValues != null)
        {
            foreach (var c in e.columnValues)
                columnValues.Add(Util.ResolveOrCreate<DataColumn, DataColumnEntity>(c));
        }
    }

    public CheckSheetWindowPairEntity ToEntity()
    {
        var returned = new CheckSheetWindowPairEntity
        {
            id = ID.ToString(),
            linkingID = linkingID,
            orginator = orginator,
            isSynced = isSynced,
            lastModified = lastModified,
            baseData = baseData?.ToEntity(),
            sheetType = sheetType,
            signeeWitness = signeeWitness?.ToEntity(),
            signeeThirdPartyInspector = signeeThirdPartyInspector?.ToEntity(),
        };

        // An empty list leaves columnValues unset on the entity, so empty and absent rows convert
        // the same way.
        if (columnValues?.Count > 0)
            returned.columnValues = new List<DataColumnEntity>(columnValues.Select(c => c.ToEntity()));

        return returned;
    }
    #endregion
}
