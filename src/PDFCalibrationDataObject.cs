using MongoDB.Bson;
using Paroxe.PdfRenderer;
using PropertyChanged;
using Realms;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Realm record for one stored PDF; localAndS3Path is the single key tying the database row to both
/// the device file and the cloud object.
/// </summary>
[System.Serializable]
[RealmTracked(false)]
[Preserve(AllMembers = true)]
public class PDFCalibrationDataObject : RealmObject, ICalibrationDataObject, IEntityMapper<PDFCalibrationDataEntity>
{
    [MapTo("originator")] [DoNotNotify] public string orginator { get; set; }
    [MapTo("isSynced")] [DoNotNotify] public bool isSynced { get; set; }
    [MapTo("lastModifiedOffset")] [DoNotNotify] public DateTimeOffset lastModifiedOffset { get; set; }
    /// <summary>
    /// Stored as an offset pinned to UTC; setting a DateTime treats its ticks as UTC, and a
    /// local-kind value is converted first.
    /// </summary>
    [Ignored] public DateTime lastModified { get => lastModifiedOffset.UtcDateTime; set => lastModifiedOffset = new DateTimeOffset(value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value, TimeSpan.Zero); }
    [MapTo("setLink")] [DoNotNotify] public string linkingID { get; set; }
    /// <summary>
    /// Realm persists the enum as its int, so reordering or inserting PDFType members changes the
    /// meaning of existing rows.
    /// </summary>
    [Ignored] public PDFType PDFValueType { get => (PDFType)PDFTypeInt; set => PDFTypeInt = (int)value; }
    [MapTo("pdfType")] [DoNotNotify] public int PDFTypeInt { get; set; }
    [DoNotNotify] public BaseCalibrationDataObject baseObject { get; set; }
    public CalibrationModesTypes GetCalibrationType => CalibrationModesTypes.pdf;
    public string GetHumanReadableCalibrationType => "PDF File";

    [PrimaryKey]
    [MapTo("_id")]
    [Preserve]
    [DoNotNotify]
    public ObjectId ID { get; set; } = ObjectId.GenerateNewId();
    /// <summary>
    /// The interface id is read-only in practice; assignments are discarded so the ObjectId primary
    /// key never changes after creation.
    /// </summary>
    string ITracked.id { get => ID.ToString(); set { } }

    [MapTo("uploadedToS3")] [DoNotNotify] public bool UploadedToS3 { get; set; }
    [MapTo("boundCalibration")] [DoNotNotify] public ObjectId boundCalibration { get; set; }

    //the folder name in both the local device and in S3
    [MapTo("localpath")] [DoNotNotify] public string localAndS3Path { get; set; }
    [MapTo("parentInstrument")] [DoNotNotify] public InstrumentObject parentInstrument { get; set; }

    public enum PDFType
    {
        Calibration,
        FreeStandingCalibration,
        Checksheet,
    }

    //local only fields
    [MapTo("hexSet")] [DoNotNotify] public string hexSet { get; set; }
    /// <summary>
    /// The stored path is made cloud-friendly and rooted under the client location before use, so
    /// the on-device file name can differ from the raw stored string.
    /// </summary>
    public string localPath => Util.GetPlatformPath(Constants.clientLocation + "/" + Util.s3FriendlyString(localAndS3Path));
    public bool fileExistsLocally => File.Exists(localPath);

    public DateTimeOffset Date => baseObject.date;

    /// <summary>
    /// Free-standing PDF not tied to a calibration; the date folder uses the AWS date format.
    /// </summary>
    public PDFCalibrationDataObject(IncomingPDFData pdf)
    {
        string name = Util.SanitizeFileName(Path.GetFileName(pdf.filePath));
        baseObject = new BaseCalibrationDataObject();
        baseObject.date = (DateTimeOffset)pdf.date;

        InstrumentObject instrument = pdf.instrumentObject;
        // Path shape is client/site/plant/tag/date/file; changing the order or date format orphans
        // files already uploaded under the old shape.
        localAndS3Path = instrument.clientIdentifier + '/' + instrument.siteIdentifier + '/' + instrument.plantIdentifier + '/' + instrument.tagIdentifier + '/' + Util.ToAWSFormat(pdf.date) + '/' + name;
        PDFValueType = PDFType.FreeStandingCalibration;
    }

    //Created off of a specific calibration
    public PDFCalibrationDataObject(InstrumentObject i, ICalibrationDataObject c, DateTimeOffset date, string path)
    {
        baseObject = new BaseCalibrationDataObject();
        baseObject.linkedID = c.baseObject.linkedID;
        boundCalibration = c.ID;

        baseObject.date = date;
        Debug.Log($"Date was {Util.ToLocalDate(date, false)}");

        string name = Util.SanitizeFileName(Path.GetFileName(path));
        localAndS3Path = i.clientIdentifier + '/' + i.siteIdentifier + '/' + i.plantIdentifier + '/' + i.tagIdentifier + '/' + Util.ToAWSFormat(date.Date.ToLocalTime()) + '/' + name;
        PDFValueType = PDFType.Calibration;
    }

    public PDFCalibrationDataObject(InstrumentObject i, DateTime date, string path)
    {
        baseObject = new BaseCalibrationDataObject();
        baseObject.date = (DateTimeOffset)date;
        string name = Util.SanitizeFileName(Path.GetFileName(path));
        // In the editor the path gains a "development/" prefix, so editor uploads land in a
        // separate folder tree from device builds.
        localAndS3Path = (Application.isEditor ? "development/" : "") + i.clientIdentifier + '/' + i.siteIdentifier + '/' + i.plantIdentifier + '/' + i.tagIdentifier + '/' + Util.ToAWSFormat(date) + '/' + name;
        PDFValueType = PDFType.Calibration; //It's a full instrument calibration
    }

    /// <summary>
    /// For checksheets, boundCalibration holds the checksheet's linking identifier rather than a
    /// calibration ID.
    /// </summary>
    public PDFCalibrationDataObject(InstrumentObject i, ICheckSheetCommonObject c, string path)
    {
        baseObject = new BaseCalibrationDataObject();
        boundCalibration = c.baseData.linkingIdentifier;
        baseObject.linkedID = c.baseData.linkingIdentifier;
        baseObject.date = c.Date;
        PDFValueType = PDFType.Checksheet;
        string name = Util.SanitizeFileName(Path.GetFileName(path));

        localAndS3Path = i.clientIdentifier + '/' + i.siteIdentifier + '/' + i.plantIdentifier + '/' + i.tagIdentifier + '/' + Util.ToAWSFormat(c.Date.Date.ToLocalTime()) + '/' + name;
    }

    public void Set(EquipmentView ui)
    {
    }

    public string GetFieldValue(string fieldName)
    {
        return "None";
    }

    [Preserve]
    public PDFCalibrationDataObject()
    {
    }

    /// <summary>
    /// Copies a detached entity into this Realm object; an unparseable id stops mapping midway,
    /// leaving the fields set before it already overwritten.
    /// </summary>
    public void MapFromEntity(PDFCalibrationDataEntity e)
    {
        //PermissionsMixin
        orginator = e.orginator;
        isSynced = e.isSynced;
        lastModified = e.lastModified;

        // unique/pk
        if (!ObjectId.TryParse(e.id, out ObjectId parsedId))
        {
            Debug.LogError($"Invalid PK '{e.id}' for Control‑Valve row – abort mapping.");
            return;
        }
        ID = parsedId;

        // unique
        linkingID = e.linkingID;

        PDFTypeInt = e.pdfType;
        UploadedToS3 = e.UploadedToS3;
        // A missing or malformed bound calibration becomes ObjectId.Empty instead of failing the
        // whole mapping.
        boundCalibration = ObjectId.TryParse(e.boundCalibration, out ObjectId b) ? b : ObjectId.Empty;
        localAndS3Path = e.localAndS3Path;
        hexSet = e.hexSet;

        // FK / inherited links
        baseObject = Util.ResolveOrCreate<BaseCalibrationDataObject, BaseCalibrationDataEntity>(e.baseObject);
    }

    public PDFCalibrationDataEntity ToEntity()
    {
        baseObject?.ToEntity();
        return new PDFCalibrationDataEntity
        {
            id = ID.ToString(),
            orginator = orginator,
            isSynced = isSynced,
            lastModified = lastModified,
            linkingID = linkingID,
            pdfType = PDFTypeInt,
            UploadedToS3 = UploadedToS3,
            boundCalibration = boundCalibration.ToString(),
            localAndS3Path = localAndS3Path,
            hexSet = hexSet,
            baseObject = baseObject?.ToEntity()
        };
    }
}
