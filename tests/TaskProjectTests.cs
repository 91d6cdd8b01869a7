using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Realms;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Tasks, projects and label stickers (J39-J44), from the main scene as the host builds it.</summary>
public class TaskProjectTests : SceneTest
{
    [Fact]
    public void TaskOnAnInstrumentIsSavedThenUpdatedInPlace()
    {
        StartToSearch();
        var (a, b) = Area.TwoInstruments();
        Area.Select(a);
        Area.Click("addNewTask");
        Assert.True(Scenes.Get<TaskCreationPanel>().Showing);
        Area.Pick("assignee", "Alex Smith");
        Area.Pick("taskStatus", "upcoming");
        Area.Type("taskDetail", "Replace the seal");
        Area.Click("SaveChanges");

        var realm = InspecRealm.instance.CurrentRealm;
        var task = Assert.Single(realm.All<TaskObject>());
        Assert.Equal((a.ID, "Alex Smith", TaskOverviewPanel.TaskPriorty.upcoming, "Replace the seal"),
            (task.attachedTagIdentifier, task.taskAssignee.fullName, task.taskPriorty, task.taskDetails));

        ContextTarget.ShowPanel<TaskCreationPanel>().Set(task);
        Area.Type("taskDetail", "Seal replaced");
        Area.Pick("taskStatus", "archived");
        Area.Click("SaveChanges");
        task = Assert.Single(realm.All<TaskObject>());
        Assert.Equal(("Seal replaced", TaskOverviewPanel.TaskPriorty.archived), (task.taskDetails, task.taskPriorty));

        Area.Select(b);   // a new task after that one starts blank
        Area.Click("addNewTask");
        Area.Click("SaveChanges");
        Assert.Equal("", realm.All<TaskObject>().ToList().Single(t => t.attachedTagIdentifier == b.ID).taskDetails);
    }

    [Fact]
    public void TaskBoardListsTasksByPriorityAndSavesRowChanges()
    {
        StartToSearch();
        var (a, b) = Area.TwoInstruments();
        foreach (var (i, priority) in new[] { (a, "urgent"), (b, "upcoming") })
        {
            Area.Select(i);
            Area.Click("addNewTask");
            Area.Pick("taskStatus", priority);
            Area.Type("taskDetail", "Check " + i.tagIdentifier);
            Area.Click("SaveChanges");
        }
        Area.Click("Tasks");
        var board = Scenes.Get<TaskOverviewPanel>();
        Assert.True(board.Showing);
        string Tags(TaskOverviewPanel.TaskPriorty p) => string.Join(",", board.taskGroupsetsByPriorty[p].GetComponentsInChildren<TaskColumn>()
            .Select(c => c.transform.Find("tag").GetComponentInChildren<TMP_Text>().text));
        Assert.Equal(("PT-101", "TT-202", ""),
            (Tags(TaskOverviewPanel.TaskPriorty.urgent), Tags(TaskOverviewPanel.TaskPriorty.upcoming), Tags(TaskOverviewPanel.TaskPriorty.archived)));

        // Every status the lists offer has its column.
        var row = board.taskGroupsetsByPriorty[TaskOverviewPanel.TaskPriorty.upcoming].GetComponentInChildren<TaskColumn>();
        var status = row.transform.Find("status").GetComponent<TMP_Dropdown>();
        Assert.All(status.options, o => Assert.Contains(board.taskGroupsetsByPriorty.Keys, k => k.ToString() == o.text));

        // Status and assignee changed in a row are saved; the row moves to its new column.
        row.transform.Find("assignee").GetComponent<TMP_Dropdown>().value = 0; // "Alex Smith" sorts first
        status.value = (int)TaskOverviewPanel.TaskPriorty.archived;
        EngineLoop.Frame();
        var task = InspecRealm.instance.CurrentRealm.All<TaskObject>().ToList().Single(t => t.attachedTagIdentifier == b.ID);
        Assert.Equal((TaskOverviewPanel.TaskPriorty.archived, "Alex Smith"), (task.taskPriorty, task.taskAssignee.fullName));
        Assert.Equal("TT-202", Tags(TaskOverviewPanel.TaskPriorty.archived));

        // Clicking a task opens it in the task form.
        board.taskGroupsetsByPriorty[TaskOverviewPanel.TaskPriorty.urgent].GetComponentInChildren<TaskColumn>().transform.Find("tag").GetComponent<Button>().onClick.Invoke();
        Assert.True(Scenes.Get<TaskCreationPanel>().Showing);
        Assert.Equal("Check PT-101", HostScreen.Find<TMP_InputField>("taskDetail").text);
        // Changed there and saved, in place; the form closes.
        Area.Type("taskDetail", "PT-101 checked");
        Area.Click("SaveChanges");
        Assert.False(Scenes.Get<TaskCreationPanel>().Showing);
        Assert.Equal("PT-101 checked", InspecRealm.instance.CurrentRealm.All<TaskObject>().ToList().Single(t => t.attachedTagIdentifier == a.ID).taskDetails);
    }

    [Fact]
    public void ProjectIsBuiltSavedListedReopenedAndDeleted()
    {
        StartToSearch();
        Area.TwoInstruments();
        var id = Area.BuildProject("Shutdown", "PT-101, XX-999\nTT-202", new[] { "TAG", "MANUFACTURER" }, "18 mm", "01/02/2027");
        Area.BuildProject("Spare", "", new string[0], "12 mm", "01/01/2027");

        var project = InspecRealm.instance.CurrentRealm.Find<ProjectObject>(id);
        Assert.Equal(("Shutdown", 2), (project.projectName, project.includedInstruments.Count));
        string Items(string type) => string.Join(" ", project.GetDefinitionObject(type).items.Select(i => i.name + "=" + i.value));
        Assert.EndsWith("tagIdentifier=InUse manufacturer=InUse", Items("CSV"));
        Assert.Equal("labelSize=18 mm QR CODE=True E&I LOGO=True IANZ LOGO=False TAG IDENTIFIER & DATE=True DateElement=FIXED DATE date=01/02/2027", Items("Printer"));

        // The overview lists both; reopened, a project shows its tags, columns and sticker again.
        UIProjectView Row(string name) => Scenes.Get<BuildProjectOverview>().GetComponentsInChildren<UIProjectView>().Single(v => v.transform.Find("projectTitle").GetComponent<TMP_Text>().text == name);
        Assert.Equal("2 Tags", Row("Shutdown").transform.Find("tagsCount").GetComponent<TMP_Text>().text);
        Row("Shutdown").transform.Find("editButton").GetComponent<Button>().onClick.Invoke();
        EngineLoop.RunFrames(2);
        var edit = Scenes.Get<BuildProjectEdit>();
        Assert.Equal(("Shutdown", 2), (HostScreen.Find<TMP_InputField>("projectName").text, edit.GetComponentsInChildren<ProjectTagItem>().Length));
        Assert.Equal("TAG,MANUFACTURER", string.Join(",", edit.GetComponentInChildren<UIOutputDropZone>().GetComponentsInChildren<UIDraggableCSVItem>().Select(c => c.targetValue.humanReadable)));
        var ticks = edit.GetComponentsInChildren<PrintStickerRadio>().Where(r => r.Selected).Select(r => r.name);
        Assert.Equal("18 mm,QR CODE,E&I LOGO,TAG IDENTIFIER & DATE,FIXED DATE", string.Join(",", ticks));

        // Deleted after the confirm; the other project still opens.
        Area.Click("deleteProject");
        Area.Click("buttonConfirm");
        Assert.Null(InspecRealm.instance.CurrentRealm.Find<ProjectObject>(id));
        Row("Spare").transform.Find("editButton").GetComponent<Button>().onClick.Invoke();
        EngineLoop.RunFrames(2);
        Assert.Equal("Spare", HostScreen.Find<TMP_InputField>("projectName").text);
    }

    /// <summary>BuildProjectEdit's tags: comma or line separated and trimmed; a repeat, an inactive
    /// instrument's tag and an unknown tag stay in the field in red, the others are listed.</summary>
    [Fact]
    public void ProjectTagsAreParsed()
    {
        StartToSearch();
        var (_, b) = Area.TwoInstruments();
        InspecRealm.instance.CurrentRealm.Write(() => b.isActive = false);
        Area.OpenNewProject();
        Area.Type("tagInsert", " PT-101 ,PT-101\n\nTT-202,XX-1 ");
        EngineLoop.RunFrames(30);
        Assert.Equal("<color=red>TT-202 (inactive instrument)</color>\n<color=red>XX-1 (no match)</color>\n<color=red>PT-101 (duplicate)</color>", HostScreen.Find<TMP_InputField>("tagInsert").text);
        Assert.Single(Scenes.Get<BuildProjectEdit>().GetComponentsInChildren<ProjectTagItem>());
        Assert.Contains("\"1 instrument over 1 plant at 1 location.\"", HostScreen.Render());
    }

    /// <summary>J42 up to Windows' administrator check, which the first instrument's sticker meets (see README);
    /// a project without tags meets no sticker, so its run writes the CSV of the in-use columns.</summary>
    [Fact]
    public void ProjectRunWritesItsCsvToTheChosenFolder()
    {
        StartToSearch();
        Area.TwoInstruments();
        var realm = InspecRealm.instance.CurrentRealm;
        InstrumentObject gone = null;
        realm.Write(() => gone = realm.Add(new InstrumentObject { clientIdentifier = "Acme", siteIdentifier = "Hamilton", plantIdentifier = "Boiler House", tagIdentifier = "LT-404" }));
        var logged = Area.Log();
        var folder = Directory.CreateDirectory(Path.Combine(dataDir, "out")).FullName;
        foreach (var (name, tags) in new[] { ("Shutdown", "PT-101, TT-202"), ("Empty", ""), ("Gone", "LT-404") })
        {
            Area.BuildProject(name, tags, new[] { "TAG", "MANUFACTURER" }, "18 mm", "01/02/2027");
            if (name == "Gone") InspecRealm.instance.DeleteInstrument(gone.ID); // deleted since the project was saved: left out
            Scenes.Get<BuildProjectOverview>().GetComponentsInChildren<UIProjectView>().Single(v => v.transform.Find("projectTitle").GetComponent<TMP_Text>().text == name)
                .transform.Find("executeButton").GetComponent<Button>().onClick.Invoke();
            SFB.StandaloneFileBrowser.Enqueue(folder);
            Area.Click("setDirectory");
            Assert.Contains("\"" + folder + "\"", HostScreen.Render());
            Area.Click("executeJob");
        }
        Assert.Contains(logged, l => l.Contains("PlatformNotSupportedException") && l.Contains("IsRunningAsAdmin"));
        Assert.False(File.Exists(Path.Combine(folder, "Shutdown_Instruments.csv")));
        Assert.Equal(new[] { "TAG,MANUFACTURER" }, File.ReadAllLines(Path.Combine(folder, "Empty_Instruments.csv")));
        Assert.Equal(new[] { "TAG,MANUFACTURER" }, File.ReadAllLines(Path.Combine(folder, "Gone_Instruments.csv")));
        Assert.Contains("\"Executed.\"", HostScreen.Render());
        Directory.Delete(folder, true); // the folder is gone when the run comes: told, not shown as executed
        Area.Click("executeJob");
        Assert.Contains("\"Failed to write CSV file: ", HostScreen.Render());

        // Behind the check: the sticker job Execute sends for each instrument, from the saved sticker layout.
        var shutdown = realm.All<ProjectObject>().ToList().Single(p => p.projectName == "Shutdown");
        var layout = (BuildProjectAction.PrintDefinitionValue)typeof(BuildProjectAction).GetMethod("GeneratePrintDefinition", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(Scenes.Get<BuildProjectAction>(), new object[] { shutdown.GetDefinitionObject("Printer") });
        foreach (var id in shutdown.includedInstruments) Area.WriteStickerJob(new PrintStickerData(realm.Find<InstrumentObject>(id), layout));
        Assert.Equal(new[] { "18 mm", "Acme>Hamilton>Cooling Tower>TT-202", "TT-202", "01/02/2027", "True", "True", "False", "True" },
            File.ReadAllLines(Path.Combine(Constants.stickerPrintJobsLocation, "JOB_ 1.txt")));
    }

    /// <summary>J43 up to Windows' administrator check (see README), then from behind it: the job file.</summary>
    [Fact]
    public void StickerPanelPreviewGivesTheJobFile()
    {
        StartToSearch();
        var (a, _) = Area.TwoInstruments();
        var logged = Area.Log();
        Area.Select(a);
        Area.Click("printSticker");
        Assert.Contains("\"PT-101\"", HostScreen.Render());
        Area.ClickRadio("18 mm");
        Area.ClickRadio("IANZ LOGO");
        Area.Type("dateField", "05/06/2026");
        Area.Click("printButton");
        Assert.Contains(logged, l => l.Contains("PlatformNotSupportedException") && l.Contains("IsRunningAsAdmin"));

        // Behind the check: the job Print makes from the preview, written as PrintingUtility writes it.
        var sizes = (Dictionary<string, string>)typeof(PrintStickerPanel).GetField("currentValueByFamilyID", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Scenes.Get<PrintStickerPanel>());
        Area.WriteStickerJob(new PrintStickerData(Scenes.Get<PrintStickerOutputExample>(), sizes["LabelSize"]));
        Assert.Equal(new[] { "18 mm", "Acme>Hamilton>Boiler House>PT-101", "PT-101", "CAL: 05/06/2026", "True", "True", "False", "True" },
            File.ReadAllLines(Path.Combine(Constants.stickerPrintJobsLocation, "JOB_ 0.txt")));
    }

    [Fact]
    public void PrinterHelpSavesTheReportAndOpensTheTemplate()
    {
        StartToSearch();
        var (a, _) = Area.TwoInstruments();
        Environment.SetEnvironmentVariable("PATH", Area.DesktopStandIn() + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        Area.Select(a);
        Area.Click("printSticker");
        Area.ClickRadio("IANZ LOGO");
        Area.Click("editTemplate");
        var opened = Path.Combine(dataDir, "opened.log");
        var template = Path.Combine(Constants.stickerPrintTemplatesLocation, "Tag + E&I + QR.lbx");
        Assert.True(SpinWait.SpinUntil(() => File.Exists(opened) && File.ReadAllText(opened).Trim() == template, 15000), "the file opener was not given " + template);

        Area.Click("openDiagonistics");
        foreach (var answer in new[] { "Printer connected YES", "Tape loaded NO", "Test label YES" }) Area.Click(answer);
        Area.Type("reportComment", "Tape jams");
        Area.Click("sendDiagnosticReport");
        var report = Assert.Single(InspecRealm.instance.CurrentRealm.All<PrintingDiagnosticObject>());
        Assert.Equal(new[] { "Printer connected -  YES", "Tape loaded -  NO", "Test label -  YES", "Report -  Tape jams" }, report.diagnosticStatus.Select(s => s.value));
        Assert.Contains(report.computerInfomation, s => s.value == "Computer Name - " + Environment.MachineName);
        Assert.Contains(report.computerInfomation, s => s.value == "Signing user - Alex Smith");
    }

    /// <summary>On a new data folder the report is the first to ask for the signing user, whose group is made then.</summary>
    [Fact]
    public void FirstPrinterReportOnANewDataFolderIsSaved()
    {
        StartToSearch();
        var realm = InspecRealm.instance.CurrentRealm;
        InstrumentObject a = null;
        realm.Write(() => a = realm.Add(new InstrumentObject { clientIdentifier = "Acme", siteIdentifier = "Hamilton", plantIdentifier = "Boiler House", tagIdentifier = "PT-101" }));
        Area.Select(a);
        Area.Click("printSticker");
        Area.Click("openDiagonistics");
        Area.Click("sendDiagnosticReport");
        Assert.Contains(Assert.Single(realm.All<PrintingDiagnosticObject>()).computerInfomation, s => s.value.StartsWith("Signing user - "));
    }
}

/// <summary>Shared steps of the task, project, sticker and back-end tests: the start and a person's clicks.</summary>
static class Area
{
    /// <summary>Two instruments on two plants of one client, and a second user in the group.</summary>
    public static (InstrumentObject, InstrumentObject) TwoInstruments()
    {
        var realm = InspecRealm.instance.CurrentRealm;
        InstrumentObject a = null, b = null;
        var group = InspecRealm.instance.GetUser().GetUserGroup();
        realm.Write(() =>
        {
            a = realm.Add(new InstrumentObject { clientIdentifier = "Acme", siteIdentifier = "Hamilton", plantIdentifier = "Boiler House", tagIdentifier = "PT-101", manufacturer = "Rosemount", calibrationDueEveryXMonthes = 12 });
            b = realm.Add(new InstrumentObject { clientIdentifier = "Acme", siteIdentifier = "Hamilton", plantIdentifier = "Cooling Tower", tagIdentifier = "TT-202", manufacturer = "Endress", calibrationDueEveryXMonthes = 6 });
            group.users.Add(realm.Add(new UserObject { firstName = "Alex", lastName = "Smith", email = "alex@example.com" }));
        });
        return (a, b);
    }

    /// <summary>Selects the instrument as its quick result in the toolbar's tag search does when clicked.</summary>
    public static void Select(InstrumentObject i)
    {
        var results = Scenes.Get<ContextSearchMiniResults>();
        results.BuildResults(new List<InstrumentObject> { i });
        results.GetComponentInChildren<ContextSearchMiniResultsValue>().OnPointerClick(null);
        EngineLoop.RunFrames(5);
    }

    /// <summary>J41 as a person does it: settings' PROJECTS tab, new project, name and tags typed, the given
    /// CSV fields dragged into use, the sticker's size, IANZ logo off and a fixed date; then SAVE.</summary>
    public static MongoDB.Bson.ObjectId BuildProject(string name, string tags, string[] columns, string size, string fixedDate)
    {
        var projects = OpenNewProject();
        Assert.False(HostScreen.Find<Button>("saveProject").interactable); // no name yet
        Type("projectName", name);
        Type("tagInsert", tags);
        EngineLoop.RunFrames(30);
        var controller = projects.GetComponentInChildren<UICSVDragController>();
        foreach (var column in columns)
        {
            var item = controller.cellsInOperation.First(c => c.targetValue.humanReadable == column);
            var e = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { pointerDrag = item.gameObject };
            item.OnPointerDown(e);
            item.OnBeginDrag(e);
            controller.transform.Find("inUse").GetComponent<UIOutputDropZone>().OnPointerEnter(e);
            item.OnDrag(e);
            item.OnEndDrag(e);
            item.OnPointerUp(e);
        }
        ClickRadio("Printer tab");
        foreach (var radio in new[] { size, "IANZ LOGO", "FIXED DATE" }) ClickRadio(radio);
        Type("date", fixedDate);
        Click("saveProject");
        return InspecRealm.instance.CurrentRealm.All<ProjectObject>().ToList().Single(p => p.projectName == name).ID;
    }

    /// <summary>What PrintingUtility.Print does behind Windows' administrator check: the job file (the helper takes it).</summary>
    public static void WriteStickerJob(PrintStickerData data) =>
        typeof(PrintStickerWrite).GetMethod("Set", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(PrintingUtility.instance.printWrite, new object[] { data });

    /// <summary>What is logged from now on (exceptions included, as the engine logs them).</summary>
    public static List<string> Log()
    {
        var lines = new List<string>();
        Debug.Logged += (type, text) => { lock (lines) lines.Add(text); };
        return lines;
    }

    /// <summary>The folder of the desktop's file opener stand-in (stubs/Desktop/xdg-open).</summary>
    public static string DesktopStandIn([CallerFilePath] string here = "") => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "..", "stubs", "Desktop"));

    /// <summary>The toolbar's settings, its PROJECTS tab, then NEW PROJECT.</summary>
    public static BuildProjectSubpanel OpenNewProject()
    {
        ContextTarget.instance.ContextSelect(ContextOptions.ContextOption.SettingsPanel);
        EngineLoop.RunFrames(30);
        var projects = Scenes.Get<BuildProjectSubpanel>();
        UnityEngine.Object.FindObjectsOfType<SubViewPanelButton>().First(b => b.subpanel == projects).OnPointerClick(null);
        EngineLoop.RunFrames(30);
        Click("createNewProject");
        return projects;
    }

    /// <summary>Clicks the visible object (a radio, a tab) with that name.</summary>
    public static void ClickRadio(string name)
    {
        var target = HostScreen.Find<Transform>(name) ?? throw new Exception("nothing visible named " + name);
        foreach (var h in target.GetComponents<UnityEngine.EventSystems.IPointerClickHandler>()) h.OnPointerClick(null);
        EngineLoop.Frame();
    }

    public static void Click(string name)
    {
        var target = HostScreen.Find<Button>(name) ?? throw new Exception("no visible button " + name + "\n" + HostScreen.Render());
        target.onClick.Invoke();
        EngineLoop.Frame();
    }

    public static void Type(string field, string text)
    {
        var f = HostScreen.Find<TMP_InputField>(field) ?? throw new Exception("no visible field " + field);
        f.text = text;
        f.SimulateEndEdit(false);
    }

    public static void Pick(string dropdown, string option)
    {
        var d = HostScreen.Find<TMP_Dropdown>(dropdown) ?? throw new Exception("no visible dropdown " + dropdown);
        d.value = d.options.FindIndex(o => o.text == option);
        Assert.Equal(option, d.options[d.value].text);
    }
}
