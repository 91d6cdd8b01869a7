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
        var (a, _) = Area.StartWithTwoInstruments();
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
    }

    [Fact]
    public void TaskBoardListsTasksByPriorityAndSavesRowChanges()
    {
        var (a, b) = Area.StartWithTwoInstruments();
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
    }

    [Fact]
    public void ProjectIsBuiltSavedListedAndDeleted()
    {
        Area.StartWithTwoInstruments();
        var id = Area.BuildProject("Shutdown", "PT-101, XX-999\nTT-202", new[] { "TAG", "MANUFACTURER" }, "18 mm", "01/02/2027");
        var edit = Scenes.Get<BuildProjectEdit>();

        var project = InspecRealm.instance.CurrentRealm.Find<ProjectObject>(id);
        Assert.Equal(("Shutdown", 2), (project.projectName, project.includedInstruments.Count));
        string Items(string type) => string.Join(" ", project.GetDefinitionObject(type).items.Select(i => i.name + "=" + i.value));
        Assert.EndsWith("tagIdentifier=InUse manufacturer=InUse", Items("CSV"));
        Assert.Equal("labelSize=18 mm QR CODE=True E&I LOGO=True IANZ LOGO=False TAG IDENTIFIER & DATE=True DateElement=FIXED DATE date=01/02/2027", Items("Printer"));

        // The overview lists it; its edit view shows it again, and delete after the confirm removes it.
        var row = Assert.Single(Scenes.Get<BuildProjectOverview>().GetComponentsInChildren<UIProjectView>());
        Assert.Contains("Shutdown", HostScreen.Render());
        row.transform.Find("editButton").GetComponent<Button>().onClick.Invoke();
        EngineLoop.RunFrames(2);
        Assert.Equal(("Shutdown", 2), (HostScreen.Find<TMP_InputField>("projectName").text, edit.GetComponentsInChildren<ProjectTagItem>().Length));
        Area.Click("deleteProject");
        Area.Click("buttonConfirm");
        Assert.Empty(InspecRealm.instance.CurrentRealm.All<ProjectObject>());
        Assert.Empty(Scenes.Get<BuildProjectOverview>().GetComponentsInChildren<UIProjectView>());
    }

    /// <summary>J42 up to Windows' administrator check, which the first instrument's sticker meets (see README);
    /// a project without tags meets no sticker, so its run writes the CSV of the in-use columns.</summary>
    [Fact]
    public void ProjectRunWritesItsCsvToTheChosenFolder()
    {
        Area.StartWithTwoInstruments();
        var logged = Area.Log();
        var folder = Directory.CreateDirectory(Path.Combine(dataDir, "out")).FullName;
        foreach (var (name, tags) in new[] { ("Shutdown", "PT-101, TT-202"), ("Empty", "") })
        {
            Area.BuildProject(name, tags, new[] { "TAG", "MANUFACTURER" }, "18 mm", "01/02/2027");
            Scenes.Get<BuildProjectOverview>().GetComponentsInChildren<UIProjectView>().Single(v => v.GetComponentInChildren<TMP_Text>().text == name)
                .transform.Find("executeButton").GetComponent<Button>().onClick.Invoke();
            SFB.StandaloneFileBrowser.Enqueue(folder);
            Area.Click("setDirectory");
            Assert.Contains("\"" + folder + "\"", HostScreen.Render());
            Area.Click("executeJob");
        }
        Assert.Contains(logged, l => l.Contains("PlatformNotSupportedException") && l.Contains("IsRunningAsAdmin"));
        Assert.False(File.Exists(Path.Combine(folder, "Shutdown_Instruments.csv")));
        Assert.Equal(new[] { "TAG,MANUFACTURER" }, File.ReadAllLines(Path.Combine(folder, "Empty_Instruments.csv")));
        Assert.Contains("\"Executed.\"", HostScreen.Render());
    }

    /// <summary>J43 up to Windows' administrator check (see README), then from behind it: the job file.</summary>
    [Fact]
    public void StickerPanelPreviewGivesTheJobFile()
    {
        var (a, _) = Area.StartWithTwoInstruments();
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
        var data = new PrintStickerData(Scenes.Get<PrintStickerOutputExample>(), sizes["LabelSize"]);
        typeof(PrintStickerWrite).GetMethod("Set", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(PrintingUtility.instance.printWrite, new object[] { data });
        Assert.Equal(new[] { "18 mm", "Acme>Hamilton>Boiler House>PT-101", "PT-101", "CAL: 05/06/2026", "True", "True", "False", "True" },
            File.ReadAllLines(Path.Combine(Constants.stickerPrintJobsLocation, "JOB_ 0.txt")));
    }

    [Fact]
    public void PrinterHelpSavesTheReportAndOpensTheTemplate()
    {
        var (a, _) = Area.StartWithTwoInstruments();
        Environment.SetEnvironmentVariable("PATH", Area.DesktopStandIn() + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        Area.Select(a);
        Area.Click("printSticker");
        Area.ClickRadio("IANZ LOGO");
        Area.Click("editTemplate");
        var opened = Path.Combine(dataDir, "opened.log");
        Assert.True(SpinWait.SpinUntil(() => File.Exists(opened), 5000));
        Assert.Equal(Path.Combine(Constants.stickerPrintTemplatesLocation, "Tag + E&I + QR.lbx"), File.ReadAllText(opened).Trim());

        Area.Click("openDiagonistics");
        foreach (var answer in new[] { "Printer connected YES", "Tape loaded NO", "Test label YES" }) Area.Click(answer);
        Area.Type("reportComment", "Tape jams");
        Area.Click("sendDiagnosticReport");
        var report = Assert.Single(InspecRealm.instance.CurrentRealm.All<PrintingDiagnosticObject>());
        Assert.Equal(new[] { "Printer connected -  YES", "Tape loaded -  NO", "Test label -  YES", "Report -  Tape jams" }, report.diagnosticStatus.Select(s => s.value));
        Assert.Contains(report.computerInfomation, s => s.value == "Computer Name - " + Environment.MachineName);
        Assert.Contains(report.computerInfomation, s => s.value == "Signing user - Alex Smith");
    }
}

/// <summary>Shared steps of the task, project, sticker and back-end tests: the start and a person's clicks.</summary>
static class Area
{
    /// <summary>Loads the main scene and runs it until the search panel shows after the automatic log-in.</summary>
    public static void StartToSearch()
    {
        SceneManager.LoadScene("main");
        EngineLoop.Frame();
        Assert.True(EngineLoop.RunUntil(() => Scenes.Get<SearchPanel>().Showing, 600));
    }

    /// <summary>The start, then two instruments on two plants of one client and a second user in the group.</summary>
    public static (InstrumentObject, InstrumentObject) StartWithTwoInstruments()
    {
        StartToSearch();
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

    /// <summary>Selects the instrument through the toolbar's tag search: types its tag, clicks its quick result.</summary>
    public static void Select(InstrumentObject i)
    {
        Type("searchInputField", i.tagIdentifier);
        EngineLoop.RunFrames(30);
        var result = UnityEngine.Object.FindObjectsOfType<ContextSearchMiniResultsValue>().First(r => r.GetComponentInChildren<TMP_Text>().text.Contains(i.tagIdentifier));
        result.OnPointerClick(null);
        EngineLoop.RunFrames(5);
    }

    /// <summary>J41 as a person does it: settings' PROJECTS tab, new project, name and tags typed, the given
    /// CSV fields dragged into use, the sticker's size, IANZ logo off and a fixed date; then SAVE.</summary>
    public static MongoDB.Bson.ObjectId BuildProject(string name, string tags, string[] columns, string size, string fixedDate)
    {
        ContextTarget.instance.ContextSelect(ContextOptions.ContextOption.SettingsPanel);
        var projects = Scenes.Get<BuildProjectSubpanel>();
        UnityEngine.Object.FindObjectsOfType<SubViewPanelButton>().First(b => b.subpanel == projects).OnPointerClick(null);
        Click("createNewProject");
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
            controller.GetComponentInChildren<UIOutputDropZone>().OnPointerEnter(e);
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

    /// <summary>What is logged from now on (exceptions included, as the engine logs them).</summary>
    public static List<string> Log()
    {
        var lines = new List<string>();
        Debug.Logged += (type, text) => { lock (lines) lines.Add(text); };
        return lines;
    }

    /// <summary>The folder of the desktop's file opener stand-in (stubs/Desktop/xdg-open).</summary>
    public static string DesktopStandIn([CallerFilePath] string here = "") => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "..", "stubs", "Desktop"));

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
