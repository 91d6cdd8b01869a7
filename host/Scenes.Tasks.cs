// Main scene data for tasks, projects and label stickers (J39-J44): the task form's toolbar options,
// the task board's priority groups and row prefab (opened from the toolbar's Tasks item), the project
// builder (the settings panel's PROJECTS tab) with its CSV column cells and sticker layout radios, and
// the sticker panel's radios, preview and printer-help steps.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;
using static ContextOptions.ContextOption;

public static partial class Scenes
{
    /// <summary>The instrument fields a project's CSV can hold (the drag controller's cells), in their first order.</summary>
    static readonly (string field, string title)[] csvFields =
    {
        ("clientIdentifier", "CLIENT"), ("siteIdentifier", "SITE"), ("plantIdentifier", "PLANT"), ("tagIdentifier", "TAG"),
        ("tagDescription", "DESCRIPTION"), ("manufacturer", "MANUFACTURER"), ("model", "MODEL"), ("serialNumber", "SERIAL"),
        ("equipmentCode", "EQUIPMENT CODE"), ("inputSignal", "INPUT SIGNAL"), ("location", "LOCATION"), ("nextCalibrationDue", "CALIBRATION DUE (MONTHS)"),
    };

    static readonly string[] labelSizes = { "12 mm", "18 mm", "24 mm" };
    static readonly string[] stickerParts = { "QR CODE", "E&I LOGO", "IANZ LOGO", "TAG IDENTIFIER & DATE" };

    static partial void Tasks()
    {
        // J39, J43: the inspection tag's task and sticker buttons; the task form saves or discards through the toolbar.
        var tag = Get<SearchPanel>().assetInspectionTag;
        Set(tag, "addNewTask", Button(tag, "addNewTask", "ADD TASK"));
        Set(tag, "printSticker", Button(tag, "printSticker", "PRINT STICKER"));
        var task = Get<TaskCreationPanel>();
        task.ModalTitle = "TASK";
        task.contextOptions = Options(SaveChanges, DiscardChanges);
        Set(task, "attachPhotograph", Button(task, "attachPhotograph", "ATTACH PHOTO"));
        Set(task, "photoFrame", Prefab<TaskPhotoFrame>("TaskPhoto"));

        // J40: the board, one group per priority; a row's assignee and status lists sit beside their cells.
        var board = Get<TaskOverviewPanel>();
        board.ModalTitle = "TASKS";
        board.contextOptions = Options(Home);
        var row = Prefab<TaskColumn>("TaskRow", r =>
        {
            foreach (var name in new[] { "assignee", "status" })
            {
                var cell = Child<TaskCellDropdown>(r, name + "Cell");
                cell.dropdown = Child<TMP_Dropdown>(r, name);
                Set(r, name, cell);
            }
        });
        board.taskGroupsetsByPriorty = new();
        foreach (TaskOverviewPanel.TaskPriorty p in Enum.GetValues(typeof(TaskOverviewPanel.TaskPriorty)))
        {
            var group = Child<TaskGroupset>(board, p.ToString());
            Set(group, "header", Text(group, "header", p.ToString().ToUpper()).transform);
            Set(group, "zeroListComment", Text(group, "zeroListComment", "NO " + p.ToString().ToUpper() + " TASKS").transform);
            Set(group, "column", row);
            board.taskGroupsetsByPriorty[p] = group;
        }
        SceneFields.Toolbar(ContextOptions.ContextOption.Tasks, board);

        Projects();
        Stickers();
    }

    /// <summary>J41-J42: the PROJECTS tab: the overview, the editor with its CSV and sticker tabs, the run view.</summary>
    static void Projects()
    {
        var projects = Child<BuildProjectSubpanel>(Get<SettingsPanel>(), "PROJECTS");
        projects.canvasGroup = projects.gameObject.AddComponent<CanvasGroup>();
        var overview = projects.overview = Child<BuildProjectOverview>(projects, "overview");
        var edit = projects.edit = Child<BuildProjectEdit>(projects, "edit");
        var action = projects.action = Child<BuildProjectAction>(projects, "action");

        Set(overview, "createNewProject", Button(overview, "createNewProject", "NEW PROJECT"));
        var client = Prefab<UIProjectClientElement>("ProjectPlant");
        var item = Prefab<UIProjectItem>("ProjectClient", i =>
        {
            var points = Child<RectTransform>(i, "buildPoint");
            Set(i, "buildPoint", points);
            Set(i, "title", Child<TextMeshProUGUI>(points, "title"));
            Set(i, "clientElement", client);
        });
        Set(overview, "view", Prefab<UIProjectView>("ProjectRow", v =>
        {
            Set(v, "item", item);
            Set(v, "editButton", Button(v, "editButton", "EDIT"));
            Set(v, "executeButton", Button(v, "executeButton", "RUN"));
        }));

        // The editor: tags typed on the left, the CSV and sticker tabs on the right.
        var tagInsert = Child<TMP_InputField>(edit, "tagInsert");
        Set(edit, "tagInsert", tagInsert);
        Set(edit, "tagInsertRect", tagInsert.GetComponent<RectTransform>() ?? tagInsert.gameObject.AddComponent<RectTransform>());
        Set(edit, "tagItem", Prefab<ProjectTagItem>("ProjectTag", t => Set(t, "removeButton", Button(t, "removeButton", "REMOVE"))));
        foreach (var (name, label) in new[] { ("clearAll", "CLEAR ALL"), ("deleteProject", "DELETE"), ("saveProject", "SAVE"), ("saveRunProject", "SAVE & RUN") })
            Set(edit, name, Button(edit, name, label)).interactable = name == "clearAll"; // no name, no project yet
        var csv = Child<BuildProjectDefineCSV>(edit, "CSV");
        var printer = Child<BuildProjectDefinePrinter>(edit, "STICKER");
        Set(edit, "defineCSV", csv);
        Set(edit, "definePrinter", printer);
        // The tabs mark which part is being set; both parts stay live (saving and loading read both).
        var tabs = Child<SubViewInsetTarget>(edit, "tabs");
        tabs.targetGroupsByKey = new();
        foreach (var (key, page) in new (string, Component)[] { ("CSV", Text(csv, "csvHint", "DRAG THE FIELDS THE CSV HOLDS INTO THE IN-USE ROW")), ("Printer", Text(printer, "stickerHint", "PICK THE STICKER'S SIZE, PARTS AND DATE")) })
        {
            var tab = Child<SubViewInsetButton>(tabs, key + " tab");
            tab.ID = key;
            Child<ProceduralImage>(tab, "backing");
            Text(tab, "label", key.ToUpper());
            Set(tab, "target", tabs);
            tabs.targetGroupsByKey[key] = new SubViewInsetTarget.SubViewInsetGrouping { target = page.gameObject, button = tab };
        }
        Set(edit, "target", tabs);

        // The CSV tab: every field starts unused in the home grid; dragged into the drop zone it is a column.
        var controller = Child<UICSVDragController>(csv, "columns");
        Set(csv, "controller", controller);
        controller.csvCells = new()
        {
            [UICSVCelloutput.ExportTypes.standard] = new List<FileCreationCSVDataValue>(),
            [UICSVCelloutput.ExportTypes.instrumentObject] = new List<FileCreationCSVDataValue>(),
        };
        foreach (var (field, title) in csvFields)
            controller.csvCells[UICSVCelloutput.ExportTypes.instrumentObject].Add(new FileCreationCSVDataValue(field, typeof(InstrumentObject)) { humanReadable = title });
        Text(controller, "notInUseTitle", "NOT IN USE:");
        var home = Child<RectTransform>(controller, "notInUse");
        Set(controller, "home", home);
        Set(controller, "gridGroup", home.gameObject.AddComponent<GridLayoutGroup>());
        Text(controller, "inUseTitle", "IN USE (THE CSV'S COLUMNS, IN ORDER):");
        var zone = Child<UIOutputDropZone>(controller, "inUse");
        zone.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(40 * csvFields.Length, 200);
        var placeholder = Child<RectTransform>(zone, "placeholder");
        placeholder.gameObject.SetActive(false);
        Set(zone, "pseudoObject", placeholder);
        Set(controller, "dropZone", zone);
        Set(controller, "dragPoint", Child<RectTransform>(controller, "dragLayer"));
        Set(controller, "csvItem", Prefab<UIDraggableCSVItem>("CSVField", c =>
        {
            var self = c.GetComponent<RectTransform>() ?? c.gameObject.AddComponent<RectTransform>();
            self.sizeDelta = new Vector2(200, 40);
            c.self = self;
            Set(c, "canvasGroup", c.gameObject.AddComponent<CanvasGroup>());
            var rotor = c.rotorPoint = Child<RectTransform>(c, "rotorPoint");
            Set(c, "written", Child<TextMeshProUGUI>(rotor, "written"));
            foreach (var field in new[] { "dragControl", "home", "dragPoint", "gridGroup", "currentDropZone", "removeButton" }) // given when the cell is made or dropped; no remove button
                Set(c, field, None(Field(typeof(UIDraggableCSVItem), field).FieldType));
        }));
        Set(action, "csv", controller);

        // The sticker tab: label size, sticker parts and the date (today's, or a fixed one typed in).
        Set(printer, "labelSize", Radios(printer, "labelSize", "ProjectLabelSize", true, labelSizes));
        Set(printer, "stickerMakeup", Radios(printer, "stickerMakeup", "ProjectStickerContent", false, stickerParts));
        Set(printer, "dateType", Radios(printer, "dateType", "DateElement", true, "CURRENT DATE", "FIXED DATE"));

        // The run view.
        foreach (var (name, label) in new[] { ("setDirectory", "CHOOSE FOLDER"), ("showDirectory", "OPEN FOLDER"), ("editButton", "EDIT"), ("executeJob", "RUN") })
            Set(action, name, Button(action, name, label));
    }

    /// <summary>J43-J44: the sticker panel (size and parts radios, preview, print) and its printer-help steps.</summary>
    static void Stickers()
    {
        var utility = Get<PrintingUtility>();
        var job = Child<PrintStickerJob>(utility, "printStickerJob");
        var write = utility.printWrite = Child<PrintStickerWrite>(utility, "printWrite");
        Set(utility, "printStickerJob", job);

        var panel = Get<PrintStickerPanel>();
        panel.ModalTitle = "PRINT STICKER";
        panel.contextOptions = Options(CloseWindow);
        panel.popupDetail = Help("Pick the label size and what the sticker shows, then PRINT. PRINTER HELP goes through the printer's checks.");
        Set(panel, "printWrite", write);
        Set(panel, "printButton", Button(panel, "printButton", "PRINT"));
        Set(panel, "editTemplate", Button(panel, "editTemplate", "OPEN TEMPLATE"));
        Radios(panel, "labelSize", "LabelSize", true, labelSizes);
        var parts = Radios(panel, "stickerContent", "StickerContent", false, stickerParts);

        // The preview: one object per sticker part (the two logos share a row), the date caption and field.
        var preview = Child<PrintStickerOutputExample>(panel, "preview");
        preview.stickerProperties = parts;
        var logos = Child<RectTransform>(preview, "logos");
        preview.observablePropertiesByFamilyMembers = new()
        {
            ["QR CODE"] = Child<Image>(preview, "qrCode").gameObject,
            ["E&I LOGO"] = Child<Image>(logos, "eiLogo").gameObject,
            ["IANZ LOGO"] = Child<Image>(logos, "ianzLogo").gameObject,
            ["TAG IDENTIFIER & DATE"] = Child<RectTransform>(preview, "tagAndDate").gameObject,
        };
        foreach (var part in new[] { "QR CODE", "E&I LOGO", "IANZ LOGO" }) Text(preview.observablePropertiesByFamilyMembers[part].transform, "caption", "(" + part + ")");
        preview.calibrationDate = Child<TextMeshProUGUI>(preview.observablePropertiesByFamilyMembers["TAG IDENTIFIER & DATE"].transform, "calibrationDate");
        Set(preview, "dateField", Child<TMP_InputField>(panel, "dateField"));
        Set(panel, "printStickerOutput", preview);
        var warning = Child<CanvasGroup>(panel, "launchInAdminModeWarning");
        Text(warning, "text", "START THE PROGRAM AS ADMINISTRATOR TO PRINT");
        Set(panel, "launchInAdminModeWarning", warning);

        // Printer help: the toggle sits outside the steps it shows and hides; each step's answer opens the next.
        var help = Child<PrinterDiagnostic>(panel, "diagnostic");
        var toggle = Button(panel, "openDiagonistics", "PRINTER HELP");
        help.openDiagonistics = toggle;
        Set(help, "openDiagnosticsPane", toggle.gameObject.AddComponent<ProceduralImage>());
        Set(help, "printerSticker", job);
        help.downloadBpacEditor = Button(help, "downloadBpacEditor", "DOWNLOAD LABEL EDITOR");
        help.sendDiagnosticReport = Button(help, "sendDiagnosticReport", "SEND REPORT");
        var steps = Child<RectTransform>(help, "steps");
        Set(help, "startPoint", steps);
        help.panels = new();
        foreach (var (key, question) in new[] { ("Printer connected", "IS THE LABEL PRINTER PLUGGED IN AND SWITCHED ON?"), ("Tape loaded", "IS A LABEL TAPE LOADED?"), ("Test label", "DOES THE PRINTER'S OWN TEST LABEL PRINT?") })
        {
            var step = Child<CanvasGroup>(steps, key);
            Text(step, "question", question);
            help.panels.Add(new PrinterDiagnostic.DiagnosticPanel { key = key, canvas = step, openNextButton = new() { Button(step, key + " YES", "YES"), Button(step, key + " NO", "NO") } });
        }
        var report = Child<CanvasGroup>(steps, "Report");
        Text(report, "question", "ANYTHING ELSE?");
        Set(help, "reportComment", Child<TMP_InputField>(report, "reportComment"));
        help.panels.Add(new PrinterDiagnostic.DiagnosticPanel { key = "Report", canvas = report, openNextButton = new() });
        Set(panel, "diagnostic", help);
    }

    /// <summary>A radio family under parent: one radio per value (object named by it), each with its tick.</summary>
    static PrintStickerRadioFamily Radios(Component parent, string name, string familyID, bool singleSelect, params string[] values)
    {
        var family = Child<PrintStickerRadioFamily>(parent, name);
        family.familyID = familyID;
        family.singleSelect = singleSelect;
        foreach (var v in values)
        {
            var radio = Child<PrintStickerRadio>(family, v);
            radio.content = Text(radio, "content", v);
            Set(radio, "tickIcon", Child<Image>(radio, "tick"));
            Set(radio, "backing", Child<ProceduralImage>(radio, "backing").gameObject.AddComponent<FreeModifier>());
        }
        return family;
    }
}
