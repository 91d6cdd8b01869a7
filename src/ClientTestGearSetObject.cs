using MongoDB.Bson;
using PropertyChanged;
using Realms;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Realm record of one client's equipment list, keyed by the client identifier.
/// </summary>
[Serializable]
[RealmTracked(true)]
public class ClientTestGearSetObject : RealmObject, ITracked, IEntityMapper<ClientTestGearSetEntity>
{
    
    [PrimaryKey]
    [MapTo("_id")]
    [DoNotNotify, Preserve, WovenProperty]
    public string clientIdentifier { get; set; }
    /// <summary>
    /// Writes are ignored so the tracked id always matches the primary key.
    /// </summary>
    string ITracked.id { get { return clientIdentifier; } set { } }

    [Preserve, WovenProperty]
    public IList<TestGearSetDetail> testGearSetDetails { get; }

    /// <summary>
    /// Returns a new list sorted by name, separate from the stored list, so adding to it does not
    /// persist.
    /// </summary>
    public IList<TestGearSetDetail> SortedTestGearSetDetails {  get
        {
            return testGearSetDetails.OrderBy(t => t.humanReadable).ToList();
        }
    }

    /// <summary>
    /// Chains to the parameterless constructor before mapping.
    /// </summary>
    public ClientTestGearSetObject(ClientTestGearSetEntity remoteEntity) : this()
    {
        MapFromEntity(remoteEntity);
    }


    /// <summary>
    /// Stored under "originator" in the database.
    /// </summary>
    [MapTo("originator")][DoNotNotify][Preserve][WovenProperty] public string orginator { get; set; }
    [MapTo(nameof(isSynced))][DoNotNotify][Preserve][WovenProperty] public bool isSynced { get; set; }
    [MapTo(nameof(lastModifiedOffset))][DoNotNotify][Preserve][WovenProperty] public DateTimeOffset lastModifiedOffset { get; set; }
    /// <summary>
    /// Not persisted; derived from lastModifiedOffset.
    /// </summary>
    [Ignored]
    public DateTime lastModified
    {
        get { return lastModifiedOffset.UtcDateTime; }
        // The value is taken as UTC; a Local-kind DateTime is converted first.
        set { lastModifiedOffset = new DateTimeOffset(value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value, TimeSpan.Zero); }
    }

    /// <summary>
    /// Replaces the whole equipment list with the entity's items; must run where the current realm
    /// can be written.
    /// </summary>
    public void MapFromEntity(ClientTestGearSetEntity remoteEntity)
    {
        clientIdentifier = remoteEntity.id;
        orginator = remoteEntity.orginator;
        isSynced = remoteEntity.isSynced;
        lastModified = remoteEntity.lastModified;
        // Clearing first means items missing from the entity are dropped from this list, while
        // their records stay in the realm.
        testGearSetDetails.Clear();

        // Details are looked up in the current realm so existing records are reused rather than
        // duplicated.
        var currentRealm = InspecRealm.instance.CurrentRealm;
        // A null detail list on the entity leaves this list empty.
        if (remoteEntity.testGearSetDetails != null)
        {
            foreach (var testGearSet in remoteEntity.testGearSetDetails)
            {
                // Details whose id is not a valid ObjectId are skipped and logged, not added.
                if (ObjectId.TryParse(testGearSet.id, out ObjectId objectID))
                {
                    var foundObject = currentRealm.Find<TestGearSetDetail>(objectID);

                    if (foundObject == null)
                    {
                        // Unknown ids are created and added to the realm so the list holds only
                        // managed objects.
                        foundObject = new TestGearSetDetail(testGearSet);
                        currentRealm.Add(foundObject);
                    }
                    else
                    {
                        // Update the existing instance
                        foundObject.MapFromEntity(testGearSet);
                    }

                    // Add the managed object to the collection
                    testGearSetDetails.Add(foundObject);
                }
                else
                {
                    UnityEngine.Debug.LogError("Was unable to parse ID");
                }

            }
        }
    }

    /// <summary>
    /// Builds a detached copy holding entity versions of every detail, in stored order.
    /// </summary>
    public ClientTestGearSetEntity ToEntity()
    {
        var newEntity = new ClientTestGearSetEntity();

        newEntity.id = this.clientIdentifier;
        newEntity.orginator = this.orginator;
        newEntity.isSynced = this.isSynced;
        newEntity.lastModified = this.lastModified;

        // A new entity's list may start null, so create it before adding.
        if (newEntity.testGearSetDetails == null)
            newEntity.testGearSetDetails = new List<TestGearSetDetailEntity>();
        else
            newEntity.testGearSetDetails.Clear();

        foreach (var testGearSet in testGearSetDetails)
        {
            newEntity.testGearSetDetails.Add(testGearSet.ToEntity());
        }
        return newEntity;
    }


    /// <summary>
    /// Replaces this client's list with the built-in equipment set; existing detail records are
    /// only unlinked.
    /// </summary>
    public void ResetToDefault()
    {
        this.testGearSetDetails.Clear();
        foreach (var u in new List<TestGearSetDetail>{
            new TestGearSetDetail{ humanReadable = "HART COMMUNICATOR 475", serial = "11087891", calibrationExpiry = "N/A"},
            new TestGearSetDetail{ humanReadable = "HART COMMUNICATOR TREX", serial = "230200007635", calibrationExpiry = "N/A"},
            new TestGearSetDetail{ humanReadable = "BEAMEX MC6", serial = "607236", calibrationExpiry = "20.04.2024"},
            new TestGearSetDetail{ humanReadable = "BEAMEX MC2 #1", serial = "10651", calibrationExpiry = "30.09.2023"},
            new TestGearSetDetail{ humanReadable = "BEAMEX MC5IS", serial = "20086173", calibrationExpiry = "18.04.2024"},
            new TestGearSetDetail{ humanReadable = "Low pressure kit -10 to +10 mbar modul included", serial = "43686", calibrationExpiry = "19.04.2024"},
            new TestGearSetDetail{ humanReadable = "CRYSTAL 30 Series IS33", serial = "2564144783", calibrationExpiry = "20.04.2024"},
            new TestGearSetDetail{ humanReadable = "CRYSTAL 30 Series IS33 RED", serial = "2262-771429", calibrationExpiry = "19.04.2024"},
            new TestGearSetDetail{ humanReadable = "GREISINGER TEMP PROBE", serial = "32503495", calibrationExpiry = "13.01.2024"},
            new TestGearSetDetail{ humanReadable = "BEAMEX MC2 #2", serial = "13360", calibrationExpiry = "03.05.2023"},
            new TestGearSetDetail{ humanReadable = "FLUKE Fibre Inspector Pro", serial = "2017DJ6615", calibrationExpiry = "on record"},
            new TestGearSetDetail{ humanReadable = "FLUKE Fibre & Copper Inspector", serial = "DSX-8000/2151332, 2151326 CF Pro Quad/ 22100064, 22100063", calibrationExpiry = "on record"},
            new TestGearSetDetail{ humanReadable = "Fusion Splicer", serial = "on record", calibrationExpiry = "on record"},
            new TestGearSetDetail{ humanReadable = "BEAMEX MC5", serial = "25514887", calibrationExpiry = ""},
            new TestGearSetDetail{ humanReadable = "Megger MIT230", serial = "101750098", calibrationExpiry = "13.04.24"},
            new TestGearSetDetail{ humanReadable = "Silicone Oil Temperatur Calibrator", serial = "2218045", calibrationExpiry = "on record"},
            new TestGearSetDetail{ humanReadable = "Dryblock Temperature Calibrator", serial = "2211001", calibrationExpiry = "on record"},
            new TestGearSetDetail{ humanReadable = "GREISINGER TEMP PROBE #2", serial = "32407223", calibrationExpiry = "19.04.2024"},
            new TestGearSetDetail{ humanReadable = "FLUKE 435 - II", serial = "on record", calibrationExpiry = "on record"},
            new TestGearSetDetail{ humanReadable = "FLUKE 1587 #2", serial = "TBC", calibrationExpiry = ""},
            new TestGearSetDetail{ humanReadable = "FLUKE 1664 #1", serial = "BC004050", calibrationExpiry = "11.04.2024"},
            new TestGearSetDetail{ humanReadable = "FLUKE 1664 #2", serial = "on record", calibrationExpiry = "May-24"},
            new TestGearSetDetail{ humanReadable = "Ultrasonic Flow Meter", serial = "N2J1621T/N2J1622T", calibrationExpiry = "12.12.2024"},
            new TestGearSetDetail{ humanReadable = "Appliance Tester", serial = "21330562", calibrationExpiry = "14/2/2024"},
            new TestGearSetDetail{ humanReadable = "Teltherm 4-wire RTD Reference Probe", serial = "116973", calibrationExpiry = "on record"},
            new TestGearSetDetail{ humanReadable = "Test Gas Provided by DGC - Supplied from BOC", serial = "N/A", calibrationExpiry = "Copy of test cert on record"},
            new TestGearSetDetail{ humanReadable = "Hanna Instruments PH Solutions", serial = "N/A", calibrationExpiry = "on record"},
            new TestGearSetDetail{ humanReadable = "Hach NTU Standards", serial = "N/A", calibrationExpiry = "on record"},
            new TestGearSetDetail{ humanReadable = "Thermo Scientific Conductivity Solutions", serial = "N/A", calibrationExpiry = "on record"},
            new TestGearSetDetail{ humanReadable = "VWR Chemicals Conductivity Solutions", serial = "N/A", calibrationExpiry = "on record"},
            new TestGearSetDetail{ humanReadable = "AEP Pressure Gauge", serial = "918002", calibrationExpiry = "on record"},
            new TestGearSetDetail{ humanReadable = "Test Gas CALGAZ 0.75% Pentane", serial = "N/A", calibrationExpiry = "on record"},
            new TestGearSetDetail{ humanReadable = "Hanna Instruments Conductivity Solutions", serial = "N/A", calibrationExpiry = "on record"},
            new TestGearSetDetail{ humanReadable = "Fluke 789", serial = "47270083", calibrationExpiry = "on record - Referenced against Beamex"}
            })
        {
            testGearSetDetails.Add(u);
        }
    }

    /// <summary>
    /// Parameterless constructor needed for Realm to create instances.
    /// </summary>
    [Preserve]
    public ClientTestGearSetObject()
    {
    }

    /// <summary>
    /// Creates an unmanaged record filled with the built-in equipment set for a new client.
    /// </summary>
    public ClientTestGearSetObject(string clientIdentifer)
    {
        this.clientIdentifier = clientIdentifer;
        testGearSetDetails = new List<TestGearSetDetail>{
            new TestGearSetDetail{ humanReadable = "HART COMMUNICATOR 475", serial = "11087891", calibrationExpiry = "N/A"},
            new TestGearSetDetail{ humanReadable = "HART COMMUNICATOR TREX", serial = "230200007635", calibrationExpiry = "N/A"},
            new TestGearSetDetail{ humanReadable = "BEAMEX MC6", serial = "607236", calibrationExpiry = "20.04.2024"},
            new TestGearSetDetail{ humanReadable = "BEAMEX MC2 #1", serial = "10651", calibrationExpiry = "30.09.2023"},
            new TestGearSetDetail{ humanReadable = "BEAMEX MC5IS", serial = "20086173", calibrationExpiry = "18.04.2024"},
            new TestGearSetDetail{ humanReadable = "Low pressure kit -10 to +10 mbar modul included", serial = "43686", calibrationExpiry = "19.04.2024"},
            new TestGearSetDetail{ humanReadable = "CRYSTAL 30 Series IS33", serial = "2564144783", calibrationExpiry = "20.04.2024"},
            new TestGearSetDetail{ humanReadable = "CRYSTAL 30 Series IS33 RED", serial = "2262-771429", calibrationExpiry = "19.04.2024"},
            new TestGearSetDetail{ humanReadable = "GREISINGER TEMP PROBE", serial = "32503495", calibrationExpiry = "13.01.2024"},
            new TestGearSetDetail{ humanReadable = "BEAMEX MC2 #2", serial = "13360", calibrationExpiry = "03.05.2023"},
            new TestGearSetDetail{ humanReadable = "FLUKE Fibre Inspector Pro", serial = "2017DJ6615", calibrationExpiry = "on record"},
            new TestGearSetDetail{ humanReadable = "FLUKE Fibre & Copper Inspector", serial = "DSX-8000/2151332, 2151326 CF Pro Quad/ 22100064, 22100063", calibrationExpiry = "on record"},
            new TestGearSetDetail{ humanReadable = "Fusion Splicer", serial = "on record", calibrationExpiry = "on record"},
            new TestGearSetDetail{ humanReadable = "BEAMEX MC5", serial = "25514887", calibrationExpiry = ""},
            new TestGearSetDetail{ humanReadable = "Megger MIT230", serial = "101750098", calibrationExpiry = "13.04.24"},
            new TestGearSetDetail{ humanReadable = "Silicone Oil Temperatur Calibrator", serial = "2218045", calibrationExpiry = "on record"},
            new TestGearSetDetail{ humanReadable = "Dryblock Temperature Calibrator", serial = "2211001", calibrationExpiry = "on record"},
            new TestGearSetDetail{ humanReadable = "GREISINGER TEMP PROBE #2", serial = "32407223", calibrationExpiry = "19.04.2024"},
            new TestGearSetDetail{ humanReadable = "FLUKE 435 - II", serial = "on record", calibrationExpiry = "on record"},
            new TestGearSetDetail{ humanReadable = "FLUKE 1587 #2", serial = "TBC", calibrationExpiry = ""},
            new TestGearSetDetail{ humanReadable = "FLUKE 1664 #1", serial = "BC004050", calibrationExpiry = "11.04.2024"},
            new TestGearSetDetail{ humanReadable = "FLUKE 1664 #2", serial = "on record", calibrationExpiry = "May-24"},
            new TestGearSetDetail{ humanReadable = "Ultrasonic Flow Meter", serial = "N2J1621T/N2J1622T", calibrationExpiry = "12.12.2024"},
            new TestGearSetDetail{ humanReadable = "Appliance Tester", serial = "21330562", calibrationExpiry = "14/2/2024"},
            new TestGearSetDetail{ humanReadable = "Teltherm 4-wire RTD Reference Probe", serial = "116973", calibrationExpiry = "on record"},
            new TestGearSetDetail{ humanReadable = "Test Gas Provided by DGC - Supplied from BOC", serial = "N/A", calibrationExpiry = "Copy of test cert on record"},
            new TestGearSetDetail{ humanReadable = "Hanna Instruments PH Solutions", serial = "N/A", calibrationExpiry = "on record"},
            new TestGearSetDetail{ humanReadable = "Hach NTU Standards", serial = "N/A", calibrationExpiry = "on record"},
            new TestGearSetDetail{ humanReadable = "Thermo Scientific Conductivity Solutions", serial = "N/A", calibrationExpiry = "on record"},
            new TestGearSetDetail{ humanReadable = "VWR Chemicals Conductivity Solutions", serial = "N/A", calibrationExpiry = "on record"},
            new TestGearSetDetail{ humanReadable = "AEP Pressure Gauge", serial = "918002", calibrationExpiry = "on record"},
            new TestGearSetDetail{ humanReadable = "Test Gas CALGAZ 0.75% Pentane", serial = "N/A", calibrationExpiry = "on record"},
            new TestGearSetDetail{ humanReadable = "Hanna Instruments Conductivity Solutions", serial = "N/A", calibrationExpiry = "on record"},
            new TestGearSetDetail{ humanReadable = "Fluke 789", serial = "47270083", calibrationExpiry = "on record - Referenced against Beamex"}
            };
    }

}
