// Main scene data for the check sheets (J26-J29): the sheet templates, built as an author builds them
// (CheckSheetScriptable's own BuildHazards / BuildLoop / BuildFullInspectionSet, after the header rows
// the inspector adds); the builder prefabs of CreateCheckSheetPanel; the inspection tag's check-sheet
// buttons and generic templates; the PDF creator's layouts by sheet.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Types = CreateCheckSheetPanel.CheckSheetTypes;
using Option = ContextOptions.ContextOption;

public static partial class Scenes
{
    /// <summary>
    /// Fills the main scene's check-sheet objects; it runs as one part of Scenes.
    /// </summary>
    static partial void CheckSheets()
    {
        // The hazardous-area header: fourteen description fields and no witness or third-party
        // signers.
        var ha = CheckSheetData.Template("Hazardous Area", false, "tagIdentifier", "location", "areaClassification", "apparatusType", "manufacturer",
            "model", "serialNumber", "ipRating", "certificateNumber", "typeOfProtection", "dustGasGroup", "temperatureClass", "typeOfInspection", "jobNumber");
        // The hazards are built after the header rows are in place.
        ha.BuildHazards();
        var loop = ScriptableObject.CreateInstance<CheckSheetScriptable>();
        loop.BuildLoop();
        // The header rows go in at index 0 after BuildLoop, so they come first whatever BuildLoop
        // leaves. The "Loop" template only lends its rows.
        loop.rowSets.InsertRange(0, CheckSheetData.Template("Loop", false, "tagIdentifier", "location", "cableNumber", "areaClassification",
            "typeOfProtection", "certificateNumber", "associatedCerts", "typeOfInspection", "jobNumber").rowSets);
        // Named here because CreateInstance gives an unnamed object.
        loop.name = "Loop";
        // Keyed by display name, e.g. "Flow Meter"; every generic sheet takes witness and
        // third-party signers.
        var generic = CheckSheetData.Generic.ToDictionary(g => g.Key, g =>
        {
            var s = CheckSheetData.Template(g.Key, true, "tagIdentifier", "location", "manufacturer", "model", "serialNumber", "jobNumber", "jobName");
            s.BuildFullInspectionSet(g.Value);
            return s;
        });

        var panel = Get<CreateCheckSheetPanel>();
        // Only the two built-in sheets go by type; the generic sheets go by name.
        panel.scriptableBySheet = new Dictionary<Types, CheckSheetScriptable> { [Types.HazardousArea] = ha, [Types.Loop] = loop };
        panel.genericScriptablesByName = generic;
        panel.contextOptions = Options(Option.SaveChanges, Option.DiscardChanges, Option.Attach, Option.Finalize);
        CheckSheetData.Prefabs(panel);

        Get<ToastPanel>().toastContentByType[ToastPanel.ToastType.ChecksheetAdded] = new ToastContent { content = "Checksheet added" };

        var pdf = Get<PDFCreator>();
        Set(pdf, "ha", ha);
        Set(pdf, "loop", loop);
        // The PDF finds a sheet's layout by the type of the saved check-sheet object.
        pdf.checksheetsByRealmObject = new Dictionary<Type, CheckSheetScriptable> { [typeof(CheckSheetHazardousArea)] = ha, [typeof(CheckSheetLoop)] = loop };
        pdf.genericPermutationsByRealmObject = generic;
        Set(pdf, "checkboxEmpty", Resources.Load<Sprite>("checkboxEmpty"));
        Set(pdf, "checkboxTick", Resources.Load<Sprite>("checkboxTick"));

        // The inspection tag: its check-sheet buttons (shown by "ADD CHECKSHEET") and generic templates.
        var search = Get<SearchPanel>();
        var tag = search.assetInspectionTag ??= Child<UIAssetInspectionTag>(search, "assetInspectionTag");
        // Paired by position with Generic's keys, so both must list the same six in the same
        // order: "FlowMeter" with "Flow Meter".
        var kinds = new[] { "JunctionBox", "Pressure", "Temperature", "Level", "FlowMeter", "ControlValve" };
        var names = generic.Keys.ToArray();
        for (int i = 0; i < kinds.Length; i++)
        {
            // Level's field gets "Check" added, e.g. "addLevelCheckScriptable" beside
            // "addPressureScriptable".
            Set(tag, "add" + kinds[i] + (kinds[i] == "Level" ? "Check" : "") + "Scriptable", generic[names[i]]);
            Label(Filled<Button>(tag, "add" + kinds[i] + "CheckSheet"), names[i].ToUpper());
        }
        // Order is HA, Loop, then the six kinds, which the labels at 0 and 1 rely on.
        var buttons = new[] { "addHACheckSheet", "addLoopCheckSheet" }.Concat(kinds.Select(k => "add" + k + "CheckSheet")).Select(n => Filled<Button>(tag, n)).ToList();
        Label(buttons[0], "HAZARDOUS AREA");
        Label(buttons[1], "LOOP");
        var expand = Filled<Button>(tag, "expandChecksheetView");
        Label(expand, "ADD CHECKSHEET");
        // The tag's check-sheet text is the expand button's own label.
        Set(tag, "checksheetText", expand.GetComponentInChildren<TMP_Text>());
        Set(tag, "checkSheetButtons", buttons);
        Set(tag, "nonChecksheetButtons", new[] { "addNewAsset", "printSticker", "modifyAsset", "attachCalibration", "addNewCalibration", "addNewTask" }
            .Select(n => Filled<Button>(tag, n)).ToList());
    }

    /// <summary>The check sheets' scene data and its helpers.</summary>
    static class CheckSheetData
    {
        /// <summary>The generic check sheets the inspection tag offers, in the text BuildFullInspectionSet reads:
        /// runs of "header|header|inspection##inspection##...".</summary>
        public static readonly Dictionary<string, string> Generic = new()
        {
            ["Junction Box"] = "ENCLOSURE|REMARKS|Enclosure is undamaged and correctly labelled##Lid gasket is in good condition##Enclosure is fixed securely|"
                + "TERMINATIONS|REMARKS|Terminals are tight##Cable glands are tight and of the correct type##Earth bonding is in place",
            ["Pressure"] = "INSTALLATION|REMARKS|Impulse lines are free of leaks##Isolation and vent valves operate##Gauge or transmitter is mounted securely|"
                + "FUNCTION|REMARKS|Zero reading is correct with the process isolated##Reading agrees with the local indication",
            ["Temperature"] = "INSTALLATION|REMARKS|Thermowell and sensor are undamaged##Head and cover are sealed|"
                + "FUNCTION|REMARKS|Reading agrees with the reference thermometer##Sensor wiring is correct",
            ["Level"] = "INSTALLATION|REMARKS|Instrument is mounted securely##Process connections are free of leaks|"
                + "FUNCTION|REMARKS|Level reading agrees with the sight glass##Alarms operate at the set levels",
            ["Flow Meter"] = "INSTALLATION|REMARKS|Meter is installed in the direction of flow##Straight pipe runs are as specified|"
                + "FUNCTION|REMARKS|Zero flow reading is correct##Totaliser operates",
            ["Control Valve"] = "VALVE|REMARKS|Valve body and actuator are undamaged##Stem packing is free of leaks|"
                + "FUNCTION|REMARKS|Valve strokes fully open and closed##Position feedback agrees with the demand",
        };

        /// <summary>A template with the rows the inspector puts first: the signing user, then the description
        /// fields (ChecksheetBaseData properties, which the PDF reads by name).</summary>
        public static CheckSheetScriptable Template(string name, bool witnesses, params string[] fields)
        {
            var s = ScriptableObject.CreateInstance<CheckSheetScriptable>();
            s.name = name;
            // Row 0 is the signing user, whose witness flag also sets the third-party signer.
            // Names come from the fields: "serialNumber" gives "Serial Number", "ipRating" gives
            // "Ip Rating", "tagIdentifier" gives "Tag". Each field needs at least one character.
            s.rowSets = new List<CheckSheetTableRow>
            {
                new CheckSheetSigningUser { includeWitness = witnesses, includeThirdParty = witnesses },
                new CheckSheetTable_PropertyDescriptor
                {
                    title = "DESCRIPTION",
                    elements = fields.Select(f => new PropertyDescriptor
                    {
                        ReflectedPropertyName = f,
                        HumanReadableName = f == "tagIdentifier" ? "Tag" : char.ToUpper(f[0]) + System.Text.RegularExpressions.Regex.Replace(f[1..], "([A-Z])", " $1"),
                        InputType = CheckSheetScriptable.InputType.TMP_InputBox,
                    }).ToList(),
                },
            };
            return s;
        }

        /// <summary>The builder's prefabs (templates Instantiate copies), laid out as their scripts expect.</summary>
        public static void Prefabs(CreateCheckSheetPanel p)
        {
            p.columnTemplate = Prefab<HorizontalLayoutGroup>("Columns");
            p.rowTemplate = Prefab<VerticalLayoutGroup>("Rows");
            p.buildElement = Prefab<UIBuildableElement>("Field");
            p.subsectionChecklist = Prefab<RectTransform>("Checklist");
            p.subheading = Prefab<BuilderSubheading>("Subheading");
            p.haSwitch = Prefab<BuilderHASwitch>("ProtectionType", s =>
            {
                // The last argument names the label child "text".
                s.ex_I = ImageButton(s, "ex_I", "EX I", "text");
                s.ex_iD = ImageButton(s, "ex_iD", "EX ID", "text");
                s.ex_nL = ImageButton(s, "ex_nL", "EX NL", "text");
                Set(s, "colorClicked", new Color(0.61f, 0.72f, 0.23f));
                Set(s, "colorNotClicked", Color.white);
            });
            // The header row and the column titles share the same six column names.
            p.haHeader = Prefab<RectTransform>("ChecksHeader", t => Text(t, "text", "EQUIPMENT | DETAILED | CLOSE | VISUAL | RESULT | COMMENT"));
            p.haColumnTitles = Prefab<RectTransform>("ColumnTitles", t => Text(t, "text", "EQUIPMENT | DETAILED | CLOSE | VISUAL | RESULT | COMMENT"));
            p.haColumn = Prefab<BuilderHAColumn>("Check", c =>
            {
                c.equipmentLabel = Child<UIBuildableLabel>(c, "equipment");
                Set(c.equipmentLabel, "_label", Text(c.equipmentLabel, "text", ""));
                // With no states, the result switch gets an empty list and a blank label.
                c.resultToggle = Switch(c, "result", null);
                c.commentInputField = Child<UIBuildableInputField>(c, "comment");
                var field = Child<TMP_InputField>(c.commentInputField, "commentField");
                // The placeholder must carry a TMP_Text.
                field.placeholder.GetComponent<TMP_Text>().text = "Comment";
                Set(c.commentInputField, "_inputField", field);
            });
            p.haConductee = Prefab<BuilderConductee>("Conductee");
            p.ckConductee = Prefab<ChecksheetConductee>("Signees", c =>
            {
                c.witnessSignature = new ChecksheetConductee.SignableObject { onSignTitle = "WITNESS SIGNATURE" };
                c.thirdPartySignature = new ChecksheetConductee.SignableObject { onSignTitle = "3RD PARTY INSPECTOR SIGNATURE" };
                // Both signers get a "SIGN" button, witnessSign or thirdPartySign, whose label is
                // the text it updates.
                foreach (var (o, name) in new[] { (c.witnessSignature, "witnessSign"), (c.thirdPartySignature, "thirdPartySign") })
                {
                    o.signButton = ImageButton(c, name, "SIGN", "text");
                    o.targetText = o.signButton.GetComponentInChildren<TMP_Text>();
                }
                Set(c, "signContext", new UIPanel.OverrideContext { overrideTitle = "SIGNATURE", availableOptions = Options(Option.Finalize, Option.DiscardChanges) });
            });
            p.ckColumnHeader = Prefab<ChecksheetColumnHeader>("InspectionHeader", h =>
            {
                Set(h, "number", Text(h, "text", "No.").gameObject);
                Set(h, "columnTitle1", Text(h, "text", ""));
                Set(h, "columnTitle2", Text(h, "text", ""));
                Set(h, "passFallNA", Text(h, "text", "PASS / FAIL / N/A").gameObject);
            });
            p.ckColumnContent = Prefab<ChecksheetColumnContent>("Inspection", c =>
            {
                Set(c, "number", Text(c, "text", ""));
                Set(c, "inspectionBlurb", Text(c, "text", ""));
                var remarks = Child<TMP_InputField>(c, "remarks");
                remarks.placeholder.GetComponent<TMP_Text>().text = "Remarks";
                Set(c, "remarks", remarks);
                // The pass/fail/N/A switch starts from the default states and shows the third one.
                Set(c, "failPassNA", Switch(c, "result", CheckSheetScriptableEx.DefaultSwitchState()));
            });
        }

        /// <summary>A UIBuildableSwitchButton laid out as its Reset expects: a button with its image and label.</summary>
        static UIBuildableSwitchButton Switch(Component parent, string name, List<UIBuildableSwitchButton.SwitchState> states)
        {
            var s = Child<UIBuildableSwitchButton>(parent, name);
            // Needs at least three states, since the button shows the third state's value; null
            // leaves the label blank.
            var b = ImageButton(s, name + "Button", states != null ? states[2].value : "", "text");
            // Reset is non-public, and Unity calls it only in the editor, so it is invoked here
            // once the button is in place.
            typeof(UIBuildableSwitchButton).GetMethod("Reset", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(s, null);
            Set(s, "_states", states ?? new List<UIBuildableSwitchButton.SwitchState>());
            return s;
        }
    }
}
