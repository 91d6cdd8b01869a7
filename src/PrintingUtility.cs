using UnityEngine;

public class PrintingUtility : MonoBehaviour
{
    public static PrintingUtility instance;
    [SerializeField]
    PrintStickerJob printStickerJob;

    [SerializeField]
    public PrintStickerWrite printWrite;
    // Start is called before the first frame update
    void Start()
    {
        // Set in Start, so lookups of instance during Awake see nothing.
        instance = this;
    }

    public void Print(PrintStickerData data)
    {
        // Printing needs administrator rights; otherwise permission is requested and nothing
        // prints.
        if (Util.IsRunningAsAdmin())
        {

            // The print process is started before data is written to it.
            printStickerJob.LaunchVSIfNotActive();
            printWrite.Set(data);
        }
        else
        {
            Constants.RequestAdminPermission();

        }


    }
}

public class PrintStickerData
{
    public string stickerWidth;
    public string tagID;
    public string date;
    public string qrCode;
    public bool showQRCode;
    public bool showEI;
    public bool showIANZ;
    public bool showDateAndTag;

    /// <summary>
    /// The dictionary keys must exist on the output example, or the lookup throws.
    /// </summary>
    public PrintStickerData(PrintStickerOutputExample printStickerOutput, string labelSize)
    {
        stickerWidth = labelSize;
        tagID = InspecRealm.instance.GetSelectedInstrument().tagIdentifier;
        date = printStickerOutput.calibrationDate.text;
        qrCode = QRRead.CreateQRCodeFromSystemPosition();
        showQRCode = printStickerOutput.observablePropertiesByFamilyMembers["QR CODE"].activeInHierarchy;
        showEI = printStickerOutput.observablePropertiesByFamilyMembers["E&I LOGO"].activeInHierarchy;
        showIANZ = printStickerOutput.observablePropertiesByFamilyMembers["IANZ LOGO"].activeInHierarchy;
        showDateAndTag = printStickerOutput.observablePropertiesByFamilyMembers["TAG IDENTIFIER & DATE"].activeInHierarchy;
    }
    /// <summary>
    /// Builds the same data from a stored print definition instead of the on-screen preview.
    /// </summary>
    public PrintStickerData(InstrumentObject i, BuildProjectAction.PrintDefinitionValue def)
    {
        stickerWidth = def.stickerWidth;
        tagID = i.tagIdentifier;
        date = def.date;
        qrCode = QRRead.CreateQRCodeFromInstrumentObject(i);
        showQRCode = def.showQRCode;
        showEI = def.showEI;
        showIANZ = def.showIANZ;
        showDateAndTag = def.showDateAndTag;
    }
}
