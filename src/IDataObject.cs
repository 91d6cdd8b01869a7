using MongoDB.Bson;

/// <summary>
/// A record done on an instrument (calibration, check sheet, PDF job), found by its ID and tied to
/// its files by linkingID.
/// </summary>
public interface IDataObject
{
    ObjectId ID { get; set; }
    string linkingID { get; set; }
}
