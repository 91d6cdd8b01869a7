// Settings (J33-J38): profile, test gear, equipment codes, workgroups, users with signatures, the
// signing user; and the rules they rest on (workgroup name cleaning, equipment-code look-ups, the
// last-used test gear list).
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class SettingsTests : SceneTest
{
    static T Get<T>() where T : Component => Scenes.Get<T>();
    static Realms.Realm Realm => InspecRealm.instance.CurrentRealm;
    void Start() => StartToSearch();

    /// <summary>Clicks as a person does (a button only when it can be clicked).</summary>
    internal static void Click(Component c) { ((IPointerClickHandler)c).OnPointerClick(null); EngineLoop.RunFrames(3); }
    /// <summary>
    /// Setting the text alone fires only the value-changed event; the simulated end of edit runs
    /// the field's end-edit listeners, as leaving the field does.
    /// </summary>
    static void Type(TMP_InputField f, string text) { f.text = text; f.SimulateEndEdit(false); }
    /// <summary>
    /// Empty labels are dropped, so the asserted arrays hold only visible text and stay in child
    /// order.
    /// </summary>
    static string[] Texts(Component c) => c.GetComponentsInChildren<TMP_Text>().Select(t => t.text).Where(t => t != "").ToArray();

    internal static ContextButton Toolbar(ContextOptions.ContextOption o) => (ContextButton)Get<ContextOptions>().ContextsOptionsByBase[o];
    /// <summary>Opens the settings panel from the toolbar and its subpanel through the subview button.</summary>
    static T OpenSettings<T>() where T : SubPanel
    {
        // The subpanel only exists once the settings panel is open, so the toolbar click has to
        // come before the subview button.
        Click(Toolbar(ContextOptions.ContextOption.SettingsPanel).button);
        var sub = Get<T>();
        Click(UnityEngine.Object.FindObjectsOfType<SubViewPanelButton>().First(b => b.subpanel == sub));
        // An alpha above zero is the sign that the subpanel is the one now shown.
        Assert.True(sub.canvasGroup.alpha > 0);
        return sub;
    }

    /// <summary>A serialized (often private) field, as the inspector shows it.</summary>
    internal static T Field<T>(object o, string name) =>
        (T)o.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(o);

    /// <summary>InstrumentUtil's (internal) look-ups by equipment code or description, as calibrations call them.</summary>
    static T Lookup<T>(string method, string code) =>
        (T)typeof(InstrumentUtil).GetMethod(method, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, new object[] { code });
    static CalibrationModesTypes Mode(string code) => Lookup<CalibrationModesTypes>("FuzzyGetInstrumentCalibrationType", code);
    /// <summary>
    /// The look-up returns description, code and calibration count, in that order.
    /// </summary>
    static (string, string, int) Fuzzy(string s)
    {
        var kv = Lookup<KeyValuePair<string, Tuple<string, int>>>("FuzzyGetInstrument", s);
        return (kv.Key, kv.Value.Item1, kv.Value.Item2);
    }
    static T[] RowsUnder<T>(object panel) where T : Component =>
        Field<Transform>(panel, "buildPoint").GetComponentsInChildren<T>();
    /// <summary>The list reaches the back end and, as on a later run, its upload is forgotten, so the next edit goes out.</summary>
    static void OnTheBackEnd(Func<ITracked> list) { Assert.True(Until(() => list().isSynced)); EngineLoop.RunFrames(1300); }
    /// <summary>
    /// Engine loop, realm state and scenes all start over, so whatever a test still sees afterwards
    /// was stored and not just held in memory.
    /// </summary>
    void Restart() { EngineLoop.Reset(); Realms.Realm.ResetStandInStateForTests(); Scenes.Register(); Start(); }

    [Fact]
    public void ProfileShowsTenantVersionEnvironmentAndConnectivity()
    {
        // The version has to be set before Start, since the profile reads it when it is built.
        PatchVersion.Version = "2.4.1";
        Start();
        var profile = OpenSettings<SettingsPanelUserProfile>();
        Assert.Equal(new[] { "Sample Org Tenant", "Connected", "2.4.1", "ProductionUnisave" }, Texts(profile));
    }

    [Fact]
    public void TestGearListStartsWithDefaultsThenAddChangeAndRemove()
    {
        Start();
        WaitForFirstSync();
        var gear = OpenSettings<SettingsPanelClientProfile>();
        OnTheBackEnd(() => InstrumentUtil.LoadTestGearListObject());
        // With the list on the back end, the panel shows the 34 default rows.
        Assert.Equal(34, RowsUnder<TestGearElement>(gear).Length);
        var dialog = Get<CreateTestAssetDialog>();
        Click(Field<Button>(gear, "addNewItem"));
        Type(dialog.assetValue, "AAA Calibrator"); Type(dialog.serialNumber, "S-1"); Type(dialog.calibrationExpiry, "01.01.2026");
        Click(Field<Button>(dialog, "createButton"));
        var rows = RowsUnder<TestGearElement>(gear);
        Assert.Equal(35, rows.Length);
        // A new item is listed first, not at the end.
        Assert.Equal(new[] { "AAA Calibrator", "S-1", "01.01.2026" }, Texts(rows[0]));
        Click(rows[0].modifyButton);
        Type(dialog.serialNumber, "S-2");
        Click(Field<Button>(dialog, "createButton"));
        Click(RowsUnder<TestGearElement>(gear)[1].modifyButton);
        // The first delete click only arms the deletion, so the row count stays at 35 until the
        // second click.
        Click(Field<Button>(dialog, "deleteButton"));
        Assert.Equal(35, RowsUnder<TestGearElement>(gear).Length);
        Click(Field<Button>(dialog, "deleteButton"));
        var stored = InstrumentUtil.LoadTestGearListObject().SortedTestGearSetDetails;
        // The changed item keeps the first place, and the row count matches what is stored.
        Assert.Equal((34, 34, "S-2"), (stored.Count, RowsUnder<TestGearElement>(gear).Length, stored[0].serial));
        Assert.DoesNotContain(stored, g => g.humanReadable == "AEP Pressure Gauge");
        // The removal must reach the back end before the restart, or the restart would not show
        // whether it was kept.
        Assert.True(Until(() => InstrumentUtil.LoadTestGearListObject().isSynced));
        Restart();
        var kept = InstrumentUtil.LoadTestGearListObject().testGearSetDetails;
        // The removed default stays gone after a restart; the defaults are not put back.
        Assert.Equal((34, false), (kept.Count, kept.Any(g => g.humanReadable == "AEP Pressure Gauge")));
    }

    [Fact]
    public void EquipmentCodesAddChangeRemoveAndTheLookupsFollow()
    {
        Start();
        WaitForFirstSync();
        var codes = OpenSettings<SettingsPanelEquipmentCodes>();
        OnTheBackEnd(() => InstrumentUtil.LoadEquipmentObject());
        // The 37 default codes are listed once the catalogue is on the back end.
        Assert.Equal(37, RowsUnder<EquipmentCodeElement>(codes).Length);
        var dialog = Get<CreateEquipmentDialog>();
        Click(Field<Button>(codes, "addNewItem"));
        Type(dialog.equipmentCode, "ZQ"); Type(dialog.itemDescription, "Zone Quencher"); Type(dialog.calibrationCount, "three");
        dialog.calibrationType.value = (int)CalibrationModesTypes.digitalSwitch;
        Click(Field<Button>(dialog, "createButton"));
        var added = RowsUnder<EquipmentCodeElement>(codes).Last();
        // A count that does not parse as a number, such as "three", is stored as 5; the new code
        // is listed last.
        Assert.Equal(new[] { "ZQ", "Zone Quencher", "Digital Switch", "5" }, Texts(added));
        Assert.Equal((CalibrationModesTypes.digitalSwitch, ("Zone Quencher", "ZQ", 5)), (Mode("ZQ"), Fuzzy("zone quencher")));
        Click(added.modifyButton);
        Type(dialog.itemDescription, "Zone Quench Valve");
        dialog.calibrationType.value = (int)CalibrationModesTypes.controlValve;
        Click(Field<Button>(dialog, "createButton"));
        // The calibration-type look-up follows an edit of the same code.
        Assert.Equal(CalibrationModesTypes.controlValve, Mode("ZQ"));
        Click(RowsUnder<EquipmentCodeElement>(codes).Last().modifyButton);
        Click(Field<Button>(dialog, "deleteButton"));
        Click(Field<Button>(dialog, "deleteButton"));
        // Two delete clicks remove an added code.
        Assert.DoesNotContain(InstrumentUtil.LoadEquipmentObject().items, i => i.equipmentCode == "ZQ");
        Click(RowsUnder<EquipmentCodeElement>(codes).Last().modifyButton);
        Click(Field<Button>(dialog, "deleteButton"));                // the next delete asks again
        Assert.Equal(37, RowsUnder<EquipmentCodeElement>(codes).Length);
        Click(Field<Button>(dialog, "deleteButton"));                // confirmed: a stored code goes
        Click(RowsUnder<EquipmentCodeElement>(codes).Last().modifyButton);
        Click(Field<Button>(dialog, "deleteButton"));                // armed, then the dialog is cancelled
        Click(Field<Button>(dialog, "cancelButton"));
        // Cancelling disarms the pending delete, so a delete on another code has to ask again.
        Click(RowsUnder<EquipmentCodeElement>(codes).Single(r => Texts(r)[0] == "PS").modifyButton);
        Click(Field<Button>(dialog, "deleteButton"));                // another code asks again
        Assert.Contains(InstrumentUtil.LoadEquipmentObject().items, i => i.equipmentCode == "PS");
        Type(dialog.calibrationCount, "4");                          // only the count changes
        Click(Field<Button>(dialog, "createButton"));
        Assert.True(Until(() => InstrumentUtil.LoadEquipmentObject().isSynced));
        Restart();
        // 36 codes after the restart: 37 defaults less the deleted one, and PS keeps its edited
        // count of 4.
        Assert.Equal((36, CalibrationModesTypes.digitalSwitch, ("Pressure Switch", "PS", 4)), (InstrumentUtil.LoadEquipmentObject().items.Count, Mode("PS"), Fuzzy("PS")));
    }

    static WGGroup GroupRow(SettingsPanelWorkgroup wg, string id) =>
        Field<Transform>(wg, "workgroupBuildPoint").GetComponentsInChildren<WGGroup>().Single(g => g.target.identifier == id);
    static WGUser UserRow(SettingsPanelWorkgroup wg, string first) =>
        Field<Transform>(wg, "userBuildPoint").GetComponentsInChildren<WGUser>().Single(u => u.target.firstName == first);
    /// <summary>
    /// The dialog always keeps a blank row at the end, and typing into it adds another. That is why
    /// two members show as three rows.
    /// </summary>
    static CreateWorkgroupUserItem[] MemberRows() =>
        Field<Transform>(Get<CreateWorkgroupDialog>(), "workgroupUserBuildPoint").GetComponentsInChildren<CreateWorkgroupUserItem>();
    /// <summary>
    /// The frames let the dialog add its next blank row before the caller takes the last one.
    /// </summary>
    static void Member(CreateWorkgroupUserItem row, string first, string last) { Type(row.firstName, first); Type(row.lastName, last); EngineLoop.RunFrames(2); }
    static void NewWorkgroup(SettingsPanelWorkgroup wg, string name, params string[] members)
    {
        Click(Field<Button>(wg, "addWorkGroup"));
        Type(Field<TMP_InputField>(Get<CreateWorkgroupDialog>(), "workgroupName"), name);
        // Each member string has to be exactly a first and a last name split by one space; without
        // a space the indexing throws.
        foreach (var m in members) Member(MemberRows().Last(), m.Split(' ')[0], m.Split(' ')[1]);
        Click(Field<Button>(Get<CreateWorkgroupDialog>(), "createWorkgroup"));
    }
    static string[] Names(IEnumerable<UserObject> users) => users.Select(u => u.fullName).OrderBy(n => n).ToArray();

    [Fact]
    public void WorkgroupsCreateUpdateAndDeleteButNotTheMasterGroup()
    {
        Start();
        var wg = OpenSettings<SettingsPanelWorkgroup>();
        Assert.Single(Field<Transform>(wg, "userBuildPoint").GetComponentsInChildren<WGSharedUser>());   // the shared login shows once
        var dialog = Get<CreateWorkgroupDialog>();
        NewWorkgroup(wg, "", "Ann Lee");                              // no name: nothing is made
        // Only the master group "EI" exists, so an empty name makes no group.
        Assert.Single(Realm.All<UserGroup>());
        NewWorkgroup(wg, "North Team #2", "Ann Lee", "Bob Ray");
        // The identifier is the name with the space and '#' taken out.
        var group = Realm.Find<UserGroup>("NorthTeam2");
        Assert.Equal("North Team #2", group.workgroupName);
        Assert.Equal(new[] { "Ann Lee", "Bob Ray" }, Names(group.users));
        Assert.Equal(new[] { "EI", "NorthTeam2" }, Field<Transform>(wg, "workgroupBuildPoint").GetComponentsInChildren<WGGroup>().Select(g => g.target.identifier));
        var bob = group.users.Single(u => u.firstName == "Bob");
        // With a signature on Bob, the edit can show whether he stays the same stored user.
        Realm.Write(() => bob.signatureData = new byte[] { 1 });
        Click(GroupRow(wg, "NorthTeam2").edit);
        Assert.Equal(3, MemberRows().Length);
        // A removed member goes to inactiveUsers instead of being deleted.
        Click(MemberRows()[0].deleteButton);
        Member(MemberRows().Last(), "Cid", "Fox");
        Click(Field<Button>(dialog, "createWorkgroup"));
        Assert.Equal(new[] { "Bob Ray", "Cid Fox" }, Names(group.users));
        Assert.Equal(new[] { "Ann Lee" }, Names(group.inactiveUsers));   // Bob stays himself, with his signature
        Assert.True(group.users.Contains(bob) && bob.signatureData != null);
        Click(GroupRow(wg, "EI").edit);
        // The master group has no delete button; a label takes its place.
        Assert.False(Field<Button>(dialog, "deleteWorkgroup").gameObject.activeSelf);
        Assert.True(Field<GameObject>(dialog, "ownerNoDeleteLabel").activeSelf);
        Click(GroupRow(wg, "NorthTeam2").edit);
        Click(Field<Button>(dialog, "deleteWorkgroup"));
        Assert.True(group.isActive);                                 // a second click confirms
        Click(Field<Button>(dialog, "deleteWorkgroup"));
        // Deleting a workgroup only marks it inactive, and the list then shows active groups only.
        Assert.False(group.isActive);
        Assert.Equal("EI", Field<Transform>(wg, "workgroupBuildPoint").GetComponentsInChildren<WGGroup>().Single().target.identifier);
    }

    /// <summary>Drags a stroke across the pad, as a person signing with the mouse.</summary>
    static void Sign(SignaturePad pad, float y)
    {
        var at = (Vector2)pad.transform.position;
        pad.OnPointerDown(new PointerEventData(null) { position = at + new Vector2(-60, y) });
        // Twelve drag events follow the pointer-down: x goes from -50 to 60 in steps of 10, and y
        // rises by x/10, from y-5 to y+6, so the stroke is not flat.
        for (int x = -50; x <= 60; x += 10) pad.OnDrag(new PointerEventData(null) { position = at + new Vector2(x, y + x / 10f) });
        pad.OnPointerUp(new PointerEventData(null));
    }

    [Fact]
    public void UsersWithDrawnSignaturesCreateEditAndDelete()
    {
        Start();
        var wg = OpenSettings<SettingsPanelWorkgroup>();
        var dialog = Field<CreateUserDialog>(wg, "newUserDialog");
        var create = Field<Button>(dialog, "createButton");
        Click(Field<Button>(wg, "addUsers"));
        Assert.False(create.IsInteractable());                      // names are needed first
        Type(dialog.firstName, "Dana"); Type(dialog.lastName, "Kerr"); Type(dialog.emailAddress, "dana@example.test");
        Click(Field<Button>(dialog, "editSignatureButton"));
        Sign(Field<SignaturePad>(dialog, "signaturePad"), 0);
        Click(Field<Button>(dialog, "saveSignatureChangesButton"));
        Click(create);
        Click(Field<Button>(wg, "addUsers"));
        Type(dialog.firstName, "Eli"); Type(dialog.lastName, "Moss");
        Click(create);
        var ei = Realm.Find<UserGroup>("EI");
        var dana = ei.users.Single(u => u.firstName == "Dana");
        // A drawn signature is stored as PNG bytes, which open with the PNG signature.
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, dana.signatureData.Take(4));
        // A user saved without drawing keeps a null signature.
        Assert.Null(ei.users.Single(u => u.firstName == "Eli").signatureData);
        Assert.Equal(3, Field<Transform>(wg, "userBuildPoint").GetComponentsInChildren<WGUser>().Length);
        Click(UserRow(wg, "Dana").edit);
        Type(dialog.emailAddress, "dana.kerr@example.test");
        Click(create);
        // Editing only the email keeps the signature already drawn.
        Assert.Equal(("dana.kerr@example.test", true), (dana.email, dana.signatureData != null));
        Click(UserRow(wg, "Eli").edit);
        Type(dialog.emailAddress, "eli@example.test");
        Click(create);
        Assert.Null(ei.users.Single(u => u.firstName == "Eli").signatureData);   // Dana's stays hers
        Click(UserRow(wg, "Dana").edit);
        Click(Field<Button>(dialog, "deleteButton"));               // armed, then the dialog is cancelled
        Click(Field<Button>(dialog, "cancelButton"));
        Click(UserRow(wg, "Eli").edit);
        Click(Field<Button>(dialog, "deleteButton"));               // another user asks again
        Assert.Contains(ei.users, u => u.firstName == "Eli");
        Click(Field<Button>(dialog, "deleteButton"));
        // A deleted user moves to inactiveUsers.
        Assert.Equal((false, true), (ei.users.Any(u => u.firstName == "Eli"), ei.inactiveUsers.Any(u => u.firstName == "Eli")));
        Assert.Equal(2, Field<Transform>(wg, "userBuildPoint").GetComponentsInChildren<WGUser>().Length);
    }

    [Fact]
    public void BoundSigningUserOutlivesARestartAndShowsInTheToolbar()
    {
        Start();
        InspecRealm.instance.GetUser();
        // A user written straight into the realm still shows up in the workgroup panel.
        Realm.Write(() => Realm.Find<UserGroup>("EI").users.Add(new UserObject("Fay", "Ng", "fay@example.test")));
        var wg = OpenSettings<SettingsPanelWorkgroup>();
        Click(UserRow(wg, "Fay").GetComponentInChildren<WGUserSetActive>().bindAsActive);
        Assert.Equal("Fay Ng", Constants.instance.currentSigningUser.fullName);
        Restart();
        // The signing user is read back from storage after the restart.
        Assert.Equal("Fay Ng", Constants.instance.currentSigningUser.fullName);
        var toolbarUser = Toolbar(ContextOptions.ContextOption.User);
        Click(toolbarUser.button);
        var change = Get<ChangeUserPanel>();
        // The initials are the first letters of the first and last name.
        Assert.Equal(("FN", "Fay Ng"), (Field<TMP_Text>(change, "intials").text, Field<TMP_Text>(change, "fullName").text));
        Click(Field<Transform>(change, "buildPoint").GetComponentsInChildren<UIUserSelectable>().Single(u => u.reference.firstName == "Fay"));
        Assert.Equal("FN", Field<TMP_Text>(toolbarUser, "user").text);
    }

    [Theory]
    [InlineData("North Team #2", "NorthTeam2")]
    [InlineData("E&I_Ops (West)", "E&I_OpsWest")]
    [InlineData("Équipe 7", "Équipe7")]
    public void WorkgroupIdentifierKeepsLettersDigitsUnderscoreAndAmpersand(string name, string identifier)
    {
        Start();
        NewWorkgroup(OpenSettings<SettingsPanelWorkgroup>(), name);
        Assert.Equal(name, Realm.Find<UserGroup>(identifier).workgroupName);
    }

    [Fact]
    public void EquipmentCodeLookupsExactFuzzyAndUnknown()
    {
        Start();
        var catalogue = InstrumentUtil.LoadEquipmentObject();
        Assert.Equal(CalibrationModesTypes.digitalSwitch, catalogue.GetCalibrationModeType("PS"));      // a code
        Assert.Equal(CalibrationModesTypes.digitalSwitch, catalogue.GetCalibrationModeType("switch"));  // part of a description
        // An unknown code gets the mode of the first entry by code.
        Assert.Equal(CalibrationModesTypes.controlValve, catalogue.GetCalibrationModeType("QQQ"));      // unknown: the first by code
        // Matching ignores case.
        Assert.Equal(("Pressure Transmitter", "PT", 5), Fuzzy("pressure TRANSMITTER"));
        Assert.Equal(("Flow Switch", "FS", 2), Fuzzy("fs"));
        // An unknown text falls back to the first entry by code, "AT".
        Assert.Equal(("Control Valve", "AT", 5), Fuzzy("QQQ"));
    }

    [Fact]
    public void LastUsedTestGearListKeepsItsLength()
    {
        Start();
        InspecRealm.instance.GetUser();
        for (int i = 0; i < 4; i++)
            InspecRealm.instance.UpdateUserTestEquipment(new[] { "A" + i, "B" + i }.Select(v => new StringRealmObject { value = v }).ToList());
        var kept = InspecRealm.instance.GetCurrentPlayer().LastUsedTestGears.Select(g => g.value).ToList();
        // Eight values go in over four updates, and only the 5 newest are kept.
        Assert.Equal(5, kept.Count);
        // Each value is put at the front in turn, so the last update's ["A3","B3"] reads "B3",
        // "A3".
        Assert.Equal(new[] { "B3", "A3" }, kept.Take(2));
    }
}
