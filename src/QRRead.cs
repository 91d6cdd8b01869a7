using UnityEngine;

public class QRRead : MonoBehaviour
{
    public static char seperator = '>';
    /// <summary>
    /// Fields join as client, site, plant, tag with the separator; both builders must keep this
    /// order.
    /// </summary>
    public static string CreateQRCodeFromSystemPosition(){
        InstrumentObject obj = InspecRealm.instance.GetSelectedInstrument();
        return obj.clientIdentifier + seperator + obj.siteIdentifier + seperator + obj.plantIdentifier + seperator + obj.tagIdentifier;
    }

    public static string CreateQRCodeFromInstrumentObject(InstrumentObject i){
        return i.clientIdentifier + seperator + i.siteIdentifier + seperator + i.plantIdentifier + seperator + i.tagIdentifier;
    }
}
