using System.Linq;
using UnityEngine;

    public class InstrumentObjectQRLookup : MonoBehaviour
    {
        public static InstrumentObject GetInstrumentFromQR(string qrText)
        {
            // The code must hold exactly four separator-split fields in client, site, plant, tag
            // order; any other count, including a separator inside a field, yields null.
            var components = qrText.Split(QRRead.seperator);
            if(components.Length != 4) return null;
            var clientIdentifier = components[0];
            var siteIdentifier = components[1];
            var plantIdentifier = components[2];
            var tagIdentifier = components[3];
            var qResults = InspecRealm.instance.CurrentRealm.All<InstrumentObject>().Where(i => i.clientIdentifier == clientIdentifier
                && i.siteIdentifier == siteIdentifier
                && i.plantIdentifier == plantIdentifier
                && i.tagIdentifier == tagIdentifier).ToList();
            // When several instruments share all four identifiers, the first one Realm returns is
            // used.
            if (!qResults.Any())
            {
                return null;
            }
            return qResults.First();
        }
    }
