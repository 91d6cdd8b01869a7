/*
 * Drives the program's sync back end, admin tools and connection page from the started main scene,
 * and checks the results in the back-end store and the local realm. Each test instance points
 * INSPEC_BACKEND_DIR at a store under dataDir and clears it on disposal. The helpers at the end
 * read stored entities straight from the database, run frames in step with wall-clock time, and
 * restart the program on the same store with either a fresh or the same data folder. Records()
 * flattens every synced type into sorted JSON lines, so two runs can be compared as strings.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using Realms;
using TMPro;
using Unisave.Broadcasting;
using Unisave.Facets;
using UnityEngine;
using Xunit;

/// <summary>The back end and tools (J45-J50), from the main scene as the host builds it.</summary>
public class BackendTests : SceneTest
{
    string Store => Path.Combine(dataDir, "store");

    /// <summary>
    /// Set in the constructor so it is in place before a test starts the program; the variable is
    /// process-wide, hence cleared again in Dispose.
    /// </summary>
    public BackendTests() => Environment.SetEnvironmentVariable("INSPEC_BACKEND_DIR", Store);

    public override void Dispose()
    {
        Environment.SetEnvironmentVariable("INSPEC_BACKEND_DIR", null);
        base.Dispose();
    }

    [Fact]
    public void LocalChangeIsPushedThenPulledByASecondRunAndOnABroadcast()
    {
        StartToSearch();
        var (a, _) = Area.TwoInstruments();
        var logged = Area.Log();
        var realm = InspecRealm.instance.CurrentRealm;
        // An edit made before the first sync is Ignored (see LedgerSendsRealLocalEditsOnly), so
        // the test waits before writing.
        WaitForFirstSync();
        realm.Write(() => a.manufacturer = "Yokogawa");
        // RealTime, not RunFrames: the upload waits a real second, so frames must run alongside
        // wall-clock time until the store shows the edit.
        Assert.True(RealTime(() => Stored<InstrumentEntity>().Any(e => e.manufacturer == "Yokogawa")));
        Assert.True(a.isSynced);
        Assert.True(RealTime(() => logged.Contains("Ignoring local sync call"))); // the broadcast went out; this client skips its own

        // A fresh data folder on the same store: the manufacturer checked below can only have come
        // from the start's pull.
        SecondRun("second");
        realm = InspecRealm.instance.CurrentRealm;
        Assert.Equal("Yokogawa", realm.Find<InstrumentObject>(a.ID).manufacturer);

        // Another device pushes a change and broadcasts it: the running program pulls it.
        WaitForFirstSync();
        // The other device is played by calling the facet directly with the stored entity, given a
        // newer lastModified than the local edit.
        var entity = Stored<InstrumentEntity>().Single(e => e.id == a.ID.ToString());
        entity.manufacturer = "Siemens";
        entity.lastModified = DateTime.UtcNow;
        FacetClient.CallFacet(this, (FacetSync f) => f.SyncInstrumentObjects(entity));
        // Its broadcast comes from another program: its own load of the app and the stand-in, none of this one's subscriptions.
        var other = new System.Runtime.Loader.AssemblyLoadContext("another program", true);
        // A collectible AssemblyLoadContext loads its own copies of the two assemblies, so the
        // FacetSync type taken from it has static state separate from this program's.
        other.LoadFromAssemblyPath(typeof(BroadcastHub).Assembly.Location);
        var facet = other.LoadFromAssemblyPath(typeof(FacetSync).Assembly.Location).GetType(nameof(FacetSync));
        // BroadcastUpdate is called by reflection on the other context's FacetSync, with another
        // device's name as sender and the current time.
        facet.GetMethod(nameof(FacetSync.BroadcastUpdate)).Invoke(Activator.CreateInstance(facet), new object[] { "another device", DateTime.UtcNow });
        Assert.True(RealTime(() => realm.Find<InstrumentObject>(a.ID).manufacturer == "Siemens"));

        // A change of another device's that no pull has fetched yet still comes in after this program pushes an edit of its own.
        entity.manufacturer = "ABB";
        entity.lastModified = DateTime.UtcNow;
        FacetClient.CallFacet(this, (FacetSync f) => f.SyncInstrumentObjects(entity));
        // This program's own edit: a new instrument, pushed before the broadcast arrives.
        realm.Write(() => realm.Add(new InstrumentObject { tagIdentifier = "FT-303" }));
        Assert.True(RealTime(() => Stored<InstrumentEntity>().Any(e => e.tagIdentifier == "FT-303")));
        EngineLoop.RunFrames(5);
        facet.GetMethod(nameof(FacetSync.BroadcastUpdate)).Invoke(Activator.CreateInstance(facet), new object[] { "another device", DateTime.UtcNow });
        // The ABB change was stored without a broadcast of its own; it arrives only with this
        // later one.
        Assert.True(RealTime(() => realm.Find<InstrumentObject>(a.ID).manufacturer == "ABB"));
    }

    /// <summary>An edit the program had no time to send stays this device's when the next start pulls a newer
    /// copy of the record from another device, and goes out after the pull.</summary>
    [Fact]
    public void AnUnsentLocalEditOutlivesTheNextStartsPull()
    {
        StartToSearch();
        var (a, _) = Area.TwoInstruments();
        WaitForFirstSync();
        var realm = InspecRealm.instance.CurrentRealm;
        realm.Write(() => a.manufacturer = "Yokogawa");
        Assert.True(RealTime(() => Stored<InstrumentEntity>().Any(e => e.manufacturer == "Yokogawa")));
        EngineLoop.RunFrames(1300);   // its upload is forgotten, as on a later run, so the next edit goes out
        var entity = Stored<InstrumentEntity>().Single(e => e.id == a.ID.ToString());
        entity.manufacturer = "Siemens";
        entity.lastModified = DateTime.UtcNow;
        // Another device pushes a newer manufacturer while this program's serial-number edit is
        // still waiting to go out.
        FacetClient.CallFacet(this, (FacetSync f) => f.SyncInstrumentObjects(entity));
        realm.Write(() => a.serialNumber = "SN-9");
        // Only two frames and no real-time wait, so the upload, which waits a real second, hasn't
        // gone out yet.
        EngineLoop.RunFrames(2);
        Assert.False(a.isSynced);

        // Same data folder and store: the start pulls the Siemens copy while SN-9 is still unsent.
        Restart();
        Assert.True(RealTime(() => Stored<InstrumentEntity>().Single(e => e.id == a.ID.ToString()).serialNumber == "SN-9"));
        var local = InspecRealm.instance.CurrentRealm.Find<InstrumentObject>(a.ID);
        Assert.Equal(("Yokogawa", "SN-9"), (local.manufacturer, local.serialNumber));
    }

    [Fact]
    public void MigrationSendsEveryLocalRecordAndEachComesBackTheSame()
    {
        StartToSearch();
        var (a, b) = Area.TwoInstruments();
        var realm = InspecRealm.instance.CurrentRealm;
        // Gives the migration test-gear and equipment records to send; one of each is expected in
        // the store below.
        InstrumentUtil.LoadTestGearListObject();
        InstrumentUtil.LoadEquipmentObject();
        realm.Write(() =>
        {
            a.lastModified = b.lastModified = DateTime.UtcNow; // stamped, as any edit in the program stamps them
            realm.Add(new ClientDetailObject { ID = "Acme", logoVersion = 3 });
            var project = realm.Add(new ProjectObject { projectName = "Shutdown" });
            project.includedInstruments.Add(a.ID);
            var csv = realm.Add(new ProjectDefinitionObject { definitionType = "CSV" });
            csv.items.Add(new ProjectDefinitionItem { name = "tagIdentifier", value = "InUse" });
            project.definitionObjects.Add(csv);
        });
        // Pressing U is what sends the local records here.
        UnityEngine.Input.PressKey(KeyCode.U);
        // Waits, bounded by 60, until both instruments are in the store; the other five types are
        // checked once that holds.
        Assert.True(EngineLoop.RunUntil(() => Stored<InstrumentEntity>().Length == 2, 60));
        Assert.Equal((1, 1, 1, 1, 1), (Stored<UserGroupEntity>().Length, Stored<ClientTestGearSetEntity>().Length, Stored<EquipmentCodeEntity>().Length,
            Stored<ProjectEntity>().Length, Stored<ClientDetailEntity>().Length));

        // A second run on the store pulls each record back into what it was.
        var before = Records();
        // A fresh data folder, so everything Records() reads after this came back from the store.
        SecondRun("second");
        Assert.Equal(before, Records());
    }

    [Fact]
    public void PdfJobReturnsAtOnceInTheBackEndEnvironment()
    {
        StartToSearch();
        var (a, _) = Area.TwoInstruments();
        var logged = Area.Log();
        var calibration = new PDFCalibrationDataObject();
        // In the back-end environment CreateJob only logs and returns: no JobPDFObject is written
        // and the calibration gets no linkingID.
        JobController.instance.CreateJob(calibration, a, new byte[] { 1, 2 });
        Assert.True(InspecRealm.instance.EnvironmentUnisave);
        Assert.Contains("Job not created due to being a unisave environment", logged);
        Assert.Empty(InspecRealm.instance.CurrentRealm.All<JobPDFObject>());
        Assert.Null(calibration.linkingID);
    }

    [Fact]
    public void ConnectionPageConnectsSendsReceivesAndDisconnects()
    {
        // Port 0 lets the system pick a free port, which INSPEC_TCP_PORT passes on to the program.
        var server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        Environment.SetEnvironmentVariable("INSPEC_TCP_PORT", ((IPEndPoint)server.LocalEndpoint).Port.ToString());
        // The finally stops the listener and clears the process-wide variable even when an
        // assertion fails.
        try
        {
            StartToSearch();
            var log = Area.Log();
            Area.Click("Connection");
            string Shown(string name) => HostScreen.Find<TMP_Text>(name)?.text;

            // A mistake first: an address nothing listens on.
            Area.Type("connectionTargetIP", "127.0.0.2");
            Area.Click("connectButton");
            Assert.True(RealTime(() => Shown("connectStatus") == "CONNECTION FAILED"));
            Assert.StartsWith("Error (", Shown("recievedMessageData"));

            Area.Type("connectionTargetIP", "127.0.0.1");
            EngineLoop.RunFrames(30);
            Area.Click("connectButton");
            // Accepting after the click is fine: the client's connection waits in the listener's
            // backlog until it is accepted.
            var accepted = server.AcceptTcpClientAsync();
            Assert.True(RealTime(() => Shown("connectStatus") == "CONNECTED"));
            Assert.Equal("127.0.0.1", Shown("ipAddress"));
            using var peer = accepted.Result;
            Area.Type("message", "PING");
            Area.Click("sendMessage");
            // Sixteen bytes are plenty for the four-byte PING; a single Read is expected to return
            // it whole.
            var buffer = new byte[16];
            Assert.Equal("PING", Encoding.UTF8.GetString(buffer, 0, peer.GetStream().Read(buffer, 0, buffer.Length)));
            peer.GetStream().Write(Encoding.UTF8.GetBytes("PONG"));
            Assert.True(RealTime(() => Shown("recievedMessageData") == "PONG"));

            // After the exchange the connect button reads DISCONNECT, and a second click closes
            // the connection.
            EngineLoop.RunFrames(30);
            Assert.Equal("DISCONNECT", HostScreen.Find<UnityEngine.UI.Button>("connectButton").GetComponentInChildren<TMP_Text>().text);
            Area.Click("connectButton");
            Assert.True(RealTime(() => Shown("connectStatus") == "DISCONNECTED"));
            // The whole sequence, the failed attempt included, logs no exception.
            Assert.DoesNotContain(log, l => l.Contains("Exception"));
        }
        finally
        {
            server.Stop();
            Environment.SetEnvironmentVariable("INSPEC_TCP_PORT", null);
        }
    }

    [Fact]
    public void AdminToolsImportRepairAndBuildCheckSheetTemplates()
    {
        StartToSearch();
        var (a, _) = Area.TwoInstruments();
        var realm = InspecRealm.instance.CurrentRealm;
        var tools = InspecRealm.instance.transactions;
        string nl = Environment.NewLine;
        // A header, two rows, a line too short to be a row, and a row whose quoted description
        // holds a comma.
        tools.ImportZALVIZO(new TextAsset("Tagname,Description,Manufacturer,Serial Number" + nl + "PT-301,Steam pressure,Rosemount,S1" + nl + "TT-302,Steam temperature,Endress,S2" + nl + "short line"
            + nl + "TT-303,\"Steam temperature, drum\",Endress,S3"));
        // ToList before OrderBy runs the sort in memory rather than in the realm query.
        var imported = realm.All<InstrumentObject>().Where(i => i.clientIdentifier == "ZALVIZO").ToList().OrderBy(i => i.tagIdentifier).ToList();
        // Each row gives the tag, the equipment code as the letters before the dash (PT-301 gives
        // PT), the description with its comma kept, and the same site and plant, Tokoroa and
        // Drier; the short line adds nothing.
        Assert.Equal(new[] { "PT-301 PT Steam pressure Rosemount S1 Tokoroa Drier", "TT-302 TT Steam temperature Endress S2 Tokoroa Drier", "TT-303 TT Steam temperature, drum Endress S3 Tokoroa Drier" },
            imported.Select(i => $"{i.tagIdentifier} {i.equipmentCode} {i.tagDescription} {i.manufacturer} {i.serialNumber} {i.siteIdentifier} {i.plantIdentifier}"));

        // The TELDADOR register: a row without an asset number is skipped; the range is read into its parts.
        string Row(params string[] cells) => string.Join(",", cells.Concat(Enumerable.Repeat("", 44 - cells.Length)));
        tools.TELDADORImport(new TextAsset(Row("Asset Number", "TELDADOR Tagname", "Range", "Maintenance Cycle (Months)", "Analogue Electrical Connection") + nl + Row("A-7", "LT-500", "0-10 bar", "6", "Yes") + nl + Row("", "LT-501", "", "")));
        var level = realm.All<InstrumentObject>().Single(i => i.clientIdentifier == "TELDADOR");
        // 0-10 bar is split into 0, 10 and bar; 6 in the cycle column gives 6 months, and Yes
        // gives True.
        Assert.Equal("LT-500 A-7 0 10 bar 6 True", $"{level.tagIdentifier} {level.assetNumber} {level.rangeX} {level.rangeY} {level.rangeValue} {level.calibrationDueEveryXMonthes} {level.analogConnection}");

        // A reimport upserts by _id: the existing instrument is replaced, a new one added.
        tools.InstrumentObjectReimport(new TextAsset(new JArray(
            new JObject { ["_id"] = new JObject { ["$oid"] = a.ID.ToString() }, ["clientIdentifier"] = "Acme", ["tagIdentifier"] = "PT-101", ["manufacturer"] = "ABB",
                ["performedPDFCalibrations"] = new JArray(new JObject { ["UploadedToS3"] = true }) },
            new JObject { ["_id"] = new JObject { ["$oid"] = MongoDB.Bson.ObjectId.GenerateNewId().ToString() }, ["clientIdentifier"] = "Acme", ["tagIdentifier"] = "FT-400" }).ToString()));
        // The reimported record replaces the old one's fields, its single calibration included.
        Assert.Equal(("ABB", 1), (realm.Find<InstrumentObject>(a.ID).manufacturer, realm.Find<InstrumentObject>(a.ID).performedPDFCalibrations.Count));
        // Seven instruments: the two from TwoInstruments, three from ZALVIZO, one from TELDADOR
        // and the new FT-400.
        Assert.Equal(7, realm.All<InstrumentObject>().Count());
        tools.ClearAllInstrumentCalibrations();
        Assert.Empty(realm.Find<InstrumentObject>(a.ID).performedPDFCalibrations);

        // Each builder runs on its own fresh template and must add at least one row set.
        foreach (var build in new Action<CheckSheetScriptable>[] { s => s.BuildHazards(), s => s.BuildLoop() })
        {
            var template = ScriptableObject.CreateInstance<CheckSheetScriptable>();
            template.rowSets = new(); // as the template asset holds it
            build(template);
            Assert.NotEmpty(template.rowSets);
        }
        var sheet = ScriptableObject.CreateInstance<CheckSheetScriptable>();
        sheet.rowSets = new();
        // Read as name|RESULT|items triples with items split on ##: ENCLOSURE gives two
        // inspections, EARTHING one, and the trailing "dropped" makes no group.
        sheet.BuildFullInspectionSet("ENCLOSURE|RESULT|Glass intact##Seals fitted|EARTHING|RESULT|Bonded|dropped");
        Assert.Equal(new[] { "Glass intact,Seals fitted", "Bonded" }, sheet.rowSets.Cast<CheckSheetInspectionGroup>().Select(g => string.Join(",", g.inspectionGroupElements.Select(e => e.inspection))));
    }

    [Fact]
    public void VersionLabelsShowThenEscapeQuits()
    {
        StartToSearch();
        string Shown(string name) => HostScreen.Find<TMP_Text>(name).text;
        Assert.Equal(Application.version, Shown("appVersion"));
        // The schema label is checked only after 600 frames, while the app version is checked at
        // once.
        EngineLoop.RunFrames(600);
        Assert.Equal("REALM SCHEMA 1.00A: (24)", Shown("schemaVersion"));

        // The version set just before Escape is the one the run after Reset must read back.
        PatchVersion.Version = "2.3.4";
        UnityEngine.Input.PressKey(KeyCode.Escape);
        EngineLoop.Frame();
        Assert.True(EngineLoop.QuitRequested);
        EngineLoop.Reset(); // the next run reads the version kept in PlayerPrefs
        Assert.Equal("2.3.4", PatchVersion.Version);
    }

    /// <summary>Ledger: nothing goes out before the first sync; a first local edit goes out, a repeat or an
    /// echo of a server write is ignored, a local edit after the echo window goes out.</summary>
    [Fact]
    public void LedgerSendsRealLocalEditsOnly()
    {
        StartToSearch();
        // Ledger is reached by reflection by type name; its second parameter's enum is parsed from
        // the names Local and Server.
        var decide = typeof(InspecRealm).Assembly.GetType("Ledger").GetMethod("Decide");
        string Decide(string id, string who) => decide.Invoke(null, new object[] { id, Enum.Parse(decide.GetParameters()[1].ParameterType, who) }).ToString();
        // Before the first sync every edit is ignored.
        Assert.Equal("Ignore", Decide("early", "Local"));
        WaitForFirstSync();
        // For a: the first local edit is sent, a repeat is ignored, a server write is taken as an
        // echo and ignored, and so is a local edit right after it.
        Assert.Equal(("EnqueueAndSend", "Ignore", "Ignore", "Ignore"), (Decide("a", "Local"), Decide("a", "Local"), Decide("a", "Server"), Decide("a", "Local")));
        // For b a server write comes first, and the local edit that follows falls inside its echo
        // window.
        Assert.Equal(("Ignore", "Ignore"), (Decide("b", "Server"), Decide("b", "Local")));
        // 180 frames of game time pass both windows, so local edits to a and b go out again.
        EngineLoop.RunFrames(180);
        Assert.Equal(("EnqueueAndSend", "EnqueueAndSend"), (Decide("a", "Local"), Decide("b", "Local")));
    }

    [Theory]
    [InlineData(638000000000000000L, "65f0c0ffee", 638000000000000001L, null)]
    [InlineData(1L, "a|b", 2L, "Bad window ticks.")]
    [InlineData(1L, "", 2L, "Bad cursor.")]
    public void PagingCursorRoundTripsOrIsRejected(long ticks, string id, long windowEnd, string error)
    {
        // An id holding '|' or an empty id is rejected on unpacking with the row's message; text
        // that isn't Base64 fails with FormatException.
        var cursor = Util.PackCursor(ticks, id, windowEnd);
        if (error == null) Assert.Equal((ticks, id, windowEnd), Util.UnpackCursor3(cursor));
        else Assert.Equal(error, Assert.ThrowsAny<Exception>(() => Util.UnpackCursor3(cursor)).Message);
        Assert.Throws<FormatException>(() => Util.UnpackCursor3("not base64!"));
    }

    /// <summary>FacetSync's merge: an unmarked list merges by id and keeps a newer stored item; a
    /// [ReplaceEntireList] list is replaced; the start pulls instruments in pages of 400.</summary>
    [Fact]
    public void FacetSyncMergesListsAndPagesInstruments()
    {
        var old = DateTime.UtcNow.AddHours(-1);
        // Every nested item is stamped an hour ago, older than anything written with UtcNow below.
        ProjectDefinitionEntity Definition(string id, string type) => new() { id = id, definitionType = type, lastModified = old };
        var first = new ProjectEntity { id = "p", projectName = "One", definitionObjects = new() { Definition("d1", "CSV"), Definition("d2", "Printer") } };
        var second = new ProjectEntity { id = "p", projectName = "Two", definitionObjects = new() { Definition("d3", "CSV") } };
        FacetClient.CallFacet(this, (FacetSync f) => f.SyncProject(first));
        // The second sync replaces the definition list: d1 and d2 are gone and only d3 is left.
        FacetClient.CallFacet(this, (FacetSync f) => f.SyncProject(second));
        Assert.Equal("Two d3", Stored<ProjectEntity>().Single().projectName + " " + string.Join(",", Stored<ProjectEntity>().Single().definitionObjects.Select(d => d.id)));

        var group = new UserGroupEntity { id = "g", users = new() { new UserEntity { id = "u1", firstName = "New", lastModified = DateTime.UtcNow } } };
        FacetClient.CallFacet(this, (FacetSync f) => f.SyncUserGroup(group));
        // u1 now comes stale, an hour older than the stored copy, so the stored New survives; u2
        // is new and is added.
        group.users = new() { new UserEntity { id = "u1", firstName = "Stale", lastModified = old }, new UserEntity { id = "u2", firstName = "Added", lastModified = old } };
        FacetClient.CallFacet(this, (FacetSync f) => f.SyncUserGroup(group));
        Assert.Equal("New,Added", string.Join(",", Stored<UserGroupEntity>().Single().users.Select(u => u.firstName)));

        // 401 instruments, one more than a page of 400, so the start's pull needs a second page to
        // bring the last one.
        var instruments = Enumerable.Range(0, 401).Select(i => new InstrumentEntity { id = MongoDB.Bson.ObjectId.GenerateNewId().ToString(), tagIdentifier = "T" + i, lastModified = old }).ToList();
        FacetClient.CallFacet(this, (FacetSync f) => f.SyncInstrumentObjectsList(instruments));
        // The program is started only now, so the realm count comes entirely from the pull.
        StartToSearch();
        Assert.Equal(401, InspecRealm.instance.CurrentRealm.All<InstrumentObject>().Count());
    }

    // ---- steps

    T[] Stored<T>() where T : Unisave.Entities.Entity, new() => Unisave.Facades.DB.TakeAll<T>().Get().ToArray();

    /// <summary>Runs frames at about the host's rate until the condition holds or 5 s pass: uploads wait a
    /// real second, and the Ledger's windows are in game time, so the two must keep pace.</summary>
    static bool RealTime(Func<bool> condition)
    {
        // Five seconds at about 16 ms a frame is roughly 300 frames; the condition is checked once
        // more after the loop, so a success on the last frame still counts.
        var end = DateTime.UtcNow.AddSeconds(5);
        while (!condition() && DateTime.UtcNow < end) { EngineLoop.Frame(); Thread.Sleep(16); }
        return condition();
    }

    /// <summary>The program started again with its own data folder (same back-end store).</summary>
    void SecondRun(string name)
    {
        // Only the data folder changes; INSPEC_BACKEND_DIR still points at the same store.
        Environment.SetEnvironmentVariable("INSPEC_DATA_DIR", Path.Combine(dataDir, name));
        Restart();
    }

    /// <summary>The program started again on the same data folder and back end.</summary>
    void Restart()
    {
        // Each static piece is reset before StartToSearch builds the main scene again.
        EngineLoop.Reset();
        Realm.ResetStandInStateForTests();
        BroadcastHub.Reset();
        StartToSearch();
    }

    /// <summary>Every tracked type's records as the back end receives them, sync stamps left out.</summary>
    static string Records()
    {
        var realm = InspecRealm.instance.CurrentRealm;
        // Each record is mapped to its entity and serialized, sync stamps are removed at every
        // depth, and each type's lines are sorted so record order doesn't matter.
        string Of<TEntity>(System.Collections.Generic.IEnumerable<IEntityMapper<TEntity>> all) => string.Join("\n", all.Select(o =>
        {
            var json = JObject.FromObject(o.ToEntity());
            foreach (var stamp in json.Descendants().OfType<JProperty>().Where(p => p.Name is "orginator" or "isSynced" or "lastModified" or "EntityId" or "CreatedAt" or "UpdatedAt").ToList()) stamp.Remove();
            return json.ToString(Newtonsoft.Json.Formatting.None);
        }).OrderBy(s => s));
        // Types are joined in a fixed order, so two runs with the same data give the same string.
        return string.Join("\n", Of<UserGroupEntity>(realm.All<UserGroup>()), Of<ClientTestGearSetEntity>(realm.All<ClientTestGearSetObject>()),
            Of<EquipmentCodeEntity>(realm.All<EquipmentCodeObjects>()), Of<ProjectEntity>(realm.All<ProjectObject>()),
            Of<ClientDetailEntity>(realm.All<ClientDetailObject>()), Of<InstrumentEntity>(realm.All<InstrumentObject>()));
    }
}
