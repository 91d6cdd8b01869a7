using System;
using Sirenix.OdinInspector;

/// <summary>
/// This class represents that data that we expect on every single PDF calibration
/// </summary>
[Serializable]
public class PDFCalibrationDataEntity : TrackedEntity
{
    public string linkingID {get;set;}
    
    public int pdfType {get;set;}
    public BaseCalibrationDataEntity baseObject { get; set; }

    /// <summary>
    /// Starts false for new records.
    /// </summary>
    public bool UploadedToS3 { get; set; } = false;

    public string boundCalibration { get; set; }
    
    /// <summary>
    /// The same path names the local file and the bucket key once cleaned for S3, as in
    /// OnDownloadPDFObject.
    /// </summary>
    public string localAndS3Path { get; set; }

    public string hexSet { get; set; }


}
