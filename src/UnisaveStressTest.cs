using UnityEngine;
using Realms;
using System;
using System.Linq;

/// <summary>
/// Seeds 50 instruments for a client.
/// </summary>
public class UnisaveStressTest : MonoBehaviour
{
    /// <summary>
    /// Creates 50 InstrumentObject records + 5 mock calibrations each
    /// for the supplied client identifier.
    /// </summary>
    /// <param name="clientIdentifier">The client’s clientIdentifier string.</param>
    private void AddFiftyInstruments(string clientIdentifier)
    {
        // Null, empty and whitespace-only identifiers are all rejected before the realm is
        // touched.
        if (string.IsNullOrWhiteSpace(clientIdentifier))
        {
            Debug.LogWarning("Client identifier can’t be empty.");
            return;
        }

        var realm = InspecRealm.instance.CurrentRealm;
        // One timestamp is shared by every seeded instrument and calibration, so they all carry
        // the same lastModified and date values.
        var utcNow = DateTime.UtcNow;

        // Borrow site/plant from first instrument of that client, if any
        var template = realm.All<InstrumentObject>()
                             .FirstOrDefault(i => i.clientIdentifier == clientIdentifier);

        // If the client has no instruments yet, placeholder site and plant identifiers are used
        // instead.
        string siteId  = template?.siteIdentifier  ?? "site-XXX";
        string plantId = template?.plantIdentifier ?? "plant-XXX";

        // A single write transaction covers all 50 instruments and their 250 calibrations, so they
        // are committed together.
        realm.Write(() =>
        {
            // Tags run from STRESS-000 to STRESS-049, while descriptions count from 1 to 50.
            // Serial numbers are the first 8 hex characters of a new GUID.
            for (int n = 0; n < 50; n++)
            {
                /* ---------- Instrument ---------- */
                var inst = realm.Add(new InstrumentObject
                {
                    orginator             = "StressTest",
                    isSynced              = false,
                    lastModified          = utcNow,

                    clientIdentifier      = clientIdentifier,
                    siteIdentifier        = siteId,
                    plantIdentifier       = plantId,

                    tagIdentifier         = $"STRESS-{n:000}",
                    tagDescription        = $"Stress instrument {n + 1}",
                    manufacturer          = "TestCorp",
                    model                 = "Model-X",
                    serialNumber          = Guid.NewGuid().ToString("N").Substring(0, 8)
                });

                /* ---------- 5 Mock Calibrations ---------- */
                for (int c = 0; c < 5; c++)
                {
                    // The base data object is not added on its own; it reaches the realm only
                    // through the transmitter calibration that references it.
                    var baseObj = new BaseCalibrationDataObject
                    {
                        orginator    = "StressTest",
                        isSynced     = false,
                        lastModified = utcNow,

                        date         = utcNow,
                        calibrationType = CalibrationType.OnLine,
                        inputUnit       = "bar",
                        outputUnit      = "mA",
                        notes           = $"Seed calib {c + 1}"
                    };

                    // Each calibration points back to its instrument and is also appended to that
                    // instrument's list, so the link is held from both sides.
                    var txCal = new TransmitterCalibrationDataObject
                    {
                        orginator          = "StressTest",
                        isSynced           = false,
                        lastModified       = utcNow,

                        baseObject         = baseObj,
                        parentInstrument   = inst
                    };

                    // Add to instrument’s RealmList
                    inst.performedTransmitterCalibrations.Add(txCal);
                }
            }
        });

        // 50 instruments × 5 calibrations = 250 calibration records per call.
        Debug.Log($"✅  Added 50 instruments (×5 calibs each) " +
                  $"for client “{clientIdentifier}”.");
    }
}
