// Main scene data for the calibrations (J19-J25): the calibration panel's three views by mode with
// their fields, option lists and test-gear lists, the graph's row prefabs and titles, the panel's toolbar
// (and its revisit toolbar), the signature panel's pad, the photo panel and its photo prefab, the
// inspection tag's previous-activities list with its filter buttons and row prefab, the PDF viewer panel,
// and the calibration toast.
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;
using static ContextOptions.ContextOption;
using Mode = CalibrationModesTypes;
using Menu = PrebuiltMenuData.MenuType;

public static partial class Scenes
{
    /// <summary>
    /// Fills the main scene's calibration objects; it runs as one part of Scenes.
    /// </summary>
    static partial void Calibrations()
    {
        var panel = Get<CreateCalibrationPanel>();
        panel.ModalTitle = "NEW CALIBRATION";
        // Qualified because a bare Finalize would bind to object's Finalize method before the
        // using static import.
        panel.contextOptions = Options(SaveChanges, DiscardChanges, Attach, ContextOptions.ContextOption.Finalize);
        // A revisited calibration keeps the same options under the title "CALIBRATION".
        panel.revisitCalibrationContext = new UIPanel.OverrideContext { overrideTitle = "CALIBRATION", availableOptions = Options(SaveChanges, DiscardChanges, Attach, ContextOptions.ContextOption.Finalize) };
        Set(panel, "autofillOutputToggle", Child<Toggle>(panel, "autofillOutputAsLeft")).isOn = true; // as Constants.AutofillOutputAsLeft starts

        // The graph: a title row per mode over the rows it builds from its row prefabs.
        var graph = Child<GraphCreation>(panel, "graph");
        graph.builtPoint = Child<RectTransform>(graph, "rows");
        // One title text per mode, with its columns joined by " | "; the keys must match
        // equipmentViewsByMode.
        graph.titleElementsByCalibration = new Dictionary<Mode, List<GameObject>>
        {
            [Mode.transmitter] = new() { Text(graph, "titles", "INPUT % | INPUT | IDEAL | FOUND | FOUND UNITS | FOUND HMI | ERROR | PASS | LEFT | LEFT UNITS | LEFT HMI | ERROR | PASS").gameObject },
            [Mode.controlValve] = new() { Text(graph, "titles", "INPUT % | INPUT | IDEAL % | FOUND % | FOUND LOOP | FOUND SCADA | ERROR | PASS | LEFT % | LEFT LOOP | LEFT SCADA | ERROR | PASS").gameObject },
            [Mode.digitalSwitch] = new() { Text(graph, "titles", "SIMULATED | FOUND LOCAL | FOUND HMI | PASS | LEFT LOCAL | LEFT HMI | PASS").gameObject },
        };

        var transmitter = Cal.View<TransmitterView>(panel, graph, "transmitter");
        var valve = Cal.View<ControlValveView>(panel, graph, "controlValve");
        // The digital switch view has no error or range fields, so those get placeholders.
        var digital = Cal.View<DigitalSwitchView>(panel, graph, "digitalSwitch", "maxPermissableError", "inputRangeMin", "inputRangeMax", "outputRangeMin", "outputRangeMax");
        panel.equipmentViewsByMode = new Dictionary<Mode, EquipmentView> { [Mode.transmitter] = transmitter, [Mode.controlValve] = valve, [Mode.digitalSwitch] = digital };

        InstrumentUtil.SetDropdownOptions(transmitter.failoutputValue, Menu.transmitterFailOutputs);
        // Temperature units come from this fixed pair, not from the menu data.
        transmitter.temperatureCalibrationUnit.AddOptions(new List<string> { "°C", "°F" });
        InstrumentUtil.SetDropdownOptions(valve.airPresureUnit, Menu.pressureUnits);
        // These are the unit toggles View built from the view's fields; only their dropdown lists
        // are filled here.
        foreach (var unit in new[] { transmitter.inputValue, transmitter.outputValue, valve.inputUnitValue, valve.outputUnitValue })
            InstrumentUtil.SetDropdownOptions(unit.dropdown, Menu.units);
        Cal.Radio(digital.normalRadio, RadioMenu.RadioMenuType.Normal, "N/O", "N/C");
        Cal.Radio(digital.failRadio, RadioMenu.RadioMenuType.Fail, "OPEN", "CLOSED", "HOLD LAST");
        // Buttons are looked up by field name; each gets its label and an Image.
        foreach (var (view, field, label) in new (Component, string, string)[] { (transmitter, "addCalibrationPoint", "ADD POINT"), (valve, "addCalibrationPoint", "ADD POINT"),
            (digital, "addCalibrationPoint", "ADD POINT"), (digital, "removeCalibrationPoint", "REMOVE POINT"), (digital, "autofill", "AUTOFILL") })
        {
            var b = (Button)Get(view, field);
            Label(b, label);
            b.gameObject.AddComponent<Image>();
        }

        // The row prefabs: each cell a child of its own, its field or text named after it (the transmitter
        // rows read the transmitter view).
        Set(graph, "transmitterRow", Prefab<GraphRowTransmitter>("TransmitterRow", r => { Set(r, "view", transmitter); Cal.Cells(r); }));
        // Unlike the transmitter row, the valve row is given no view.
        Set(graph, "controlValveRow", Prefab<GraphRowControlValve>("ControlValveRow", r => Cal.Cells(r)));
        Set(graph, "digitalSwitchRow", Prefab<GraphRowDigitalSwitch>("DigitalSwitchRow", r =>
        {
            // Each switch cell's toggle and its label are named after the cell, so "toggle
            // foundLocal" finds it.
            Holder(r, r);
            foreach (var t in new[] { r.foundLocal, r.foundHMI, r.leftLocal, r.leftHMI })
                Text(t.toggle = Child<Toggle>(t, t.name), "label", t.name);
        }));

        // The signature panel: the pad to draw on, its clear button and the picture it shows.
        var signature = Get<SignaturePanel>();
        signature.ModalTitle = "SIGNATURE";
        signature.contextOptions = Options(ContextOptions.ContextOption.Finalize, DiscardChanges);
        var pad = Child<SignaturePad>(signature, "signaturePad");
        // The pad draws on its own object, in a 400 by 150 area.
        pad.drawingArea = pad.gameObject.AddComponent<RectTransform>();
        pad.drawingArea.sizeDelta = new Vector2(400, 150);
        pad.signatureImage = pad.gameObject.AddComponent<RawImage>();
        Set(pad, "resetSignature", ImageButton(pad, "resetSignature", "CLEAR"));
        Set(signature, "signaturePad", pad);

        // The photo panel: its attach button, the list it builds and the photo prefab.
        var attach = Get<AttachPanel>();
        attach.ModalTitle = "ATTACH PHOTOGRAPHS";
        attach.contextOptions = Options(Back);
        attach.attachPhotograph = ImageButton(attach, "attachPhotograph", "ATTACH PHOTOGRAPH");
        Set(attach, "photographBuildPoint", Child<RectTransform>(attach, "photographs"));
        Set(attach, "photograph", Prefab<UIAttachedPhotograph>("Photograph", p =>
        {
            Set(p, "rotateLeft", ImageButton(p, "rotateLeft", "ROTATE LEFT"));
            Set(p, "rotateRight", ImageButton(p, "rotateRight", "ROTATE RIGHT"));
            Set(p, "deleteQuery", ImageButton(p, "deleteQuery", "DELETE"));
            Set(p, "cancelDelete", ImageButton(p, "cancelDelete", "CANCEL"));
            Set(p, "inputField", Child<TMP_InputField>(p, "comment"));
            var status = Child<UIAttachedPhotographFileStatus>(p, "fileStatus");
            // Only the text is set for each status; the other StatusDetail fields keep their
            // defaults.
            foreach (var (type, copy) in new[] { (UIAttachedPhotographFileStatus.StatusType.uploading, "Uploading"), (UIAttachedPhotographFileStatus.StatusType.inCloud, "In the cloud"),
                (UIAttachedPhotographFileStatus.StatusType.downloading, "Downloading"), (UIAttachedPhotographFileStatus.StatusType.noInternetToDownload, "No internet to download"),
                (UIAttachedPhotographFileStatus.StatusType.noInternetToUpload, "No internet to upload"), (UIAttachedPhotographFileStatus.StatusType.foundLocaly, "Found locally") })
                status.detailyByType[type] = new UIAttachedPhotographFileStatus.StatusDetail { copy = copy };
            Set(p, "fileStatus", status);
        }));

        var viewer = Get<ViewPDFPanel>();
        viewer.ModalTitle = "VIEW PDF";
        viewer.contextOptions = Options(Back);

        // The inspection tag's add-calibration button and its previous-activities list.
        var search = Get<SearchPanel>();
        // Reuses the tag if CheckSheets made it first; whichever part runs first creates it.
        var tag = search.assetInspectionTag ??= Child<UIAssetInspectionTag>(search, "assetInspectionTag");
        var add = Filled<Button>(tag, "addNewCalibration");
        Label(add, "ADD CALIBRATION");
        add.gameObject.AddComponent<Image>();
        var previous = tag.previousCalibrations ??= Child<UIActionMenuPreviousCalibrations>(tag, "previousCalibrations");
        Set(previous, "buildPoint", Child<RectTransform>(previous, "activities").gameObject);
        // Shown in place of the list when there are no previous activities.
        var none = Child<CanvasGroup>(previous, "noCalibrations");
        Text(none, "text", "NO PREVIOUS ACTIVITIES");
        Set(previous, "noCalibrations", none);
        var filter = Child<UIActionMenuPreviousCalibrationsViewSelect>(previous, "viewSelect");
        foreach (var (v, label) in new[] { (UIActionMenuPreviousCalibrationsViewSelect.ViewSelect.all, "ALL"),
            (UIActionMenuPreviousCalibrationsViewSelect.ViewSelect.calibrationsOnly, "CALIBRATIONS"), (UIActionMenuPreviousCalibrationsViewSelect.ViewSelect.checksheetsOnly, "CHECKSHEETS") })
        {
            // Buttons are named from the enum, e.g. "viewall" or "viewcalibrationsOnly".
            var b = ImageButton(filter, "view" + v, label);
            // The title is the label ImageButton just made; the backing is a new ProceduralImage
            // on the same button.
            filter.buttonsByViewSelect[v] = new UIActionMenuPreviousCalibrationsViewSelectDataSet { button = b, backing = b.gameObject.AddComponent<ProceduralImage>(), title = b.GetComponentInChildren<TMP_Text>() };
        }
        Set(previous, "viewSelect", filter);
        Set(previous, "calibrationSets", Prefab<UIActionMenuCalibration>("PreviousActivity", m =>
        {
            foreach (var (field, label) in new[] { ("rawDataButton", "RAW DATA"), ("pdfButton", "VIEW PDF"), ("checksheetButton", "VIEW CHECKSHEET"), ("deleteButton", "DELETE") })
                Set(m, field, ImageButton(m, field, label));
            var pages = Child<RectTransform>(m, "buttonBase"); // the page buttons, shown when a row holds several PDFs
            Set(m, "buttonBase", pages);
            Set(m, "leftButtonPDF", ImageButton(pages, "leftButtonPDF", "<"));
            Set(m, "rightButtonPDF", ImageButton(pages, "rightButtonPDF", ">"));
            Holder(m, m);
        }));

        Get<ToastPanel>().toastContentByType[ToastPanel.ToastType.NewCalibrationAdded] = new ToastContent { content = "New calibration added" };
    }

    /// <summary>The calibrations' scene data helpers.</summary>
    static class Cal
    {
        /// <summary>A view of the panel: every field its own child (the graph shared), its own test-gear list.</summary>
        public static T View<T>(CreateCalibrationPanel panel, GraphCreation graph, string name, params string[] absent) where T : EquipmentView
        {
            // All three views start hidden; none shows until something activates it.
            var view = Child<T>(panel, name);
            view.gameObject.SetActive(false);
            view.graphCreation = graph;
            foreach (var field in absent) Set(view, field, None(typeof(TMP_InputField))); // fields the view's layout lacks
            // Only fields typed exactly UIManualUnitToggle count. Private fields declared on a
            // base class are not returned here.
            foreach (var f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (f.FieldType == typeof(UIManualUnitToggle))
                {
                    // A unit: its list, or its own text when "manual" is on (named after the field, for the host).
                    var unit = Child<UIManualUnitToggle>(view, f.Name);
                    // Field "inputValue" gets children "inputValueList", "inputValueText" and
                    // "inputValueManual".
                    Set(unit, "dropdown", Child<TMP_Dropdown>(unit, f.Name + "List"));
                    Set(unit, "inputField", Child<TMP_InputField>(unit, f.Name + "Text"));
                    Set(unit, "manualSetToggle", Child<Toggle>(unit, f.Name + "Manual"));
                    f.SetValue(view, unit);
                }
            Holder(view, view);
            // The last-used date writes into this view's date field.
            Set(view.lastUsedDate, "targetField", view.date);
            var gear = view.testGear;
            var gearParent = Child<RectTransform>(gear, "testGear");
            var inspections = Child<RectTransform>(gear, "inspections");
            // Loaded by name from Resources; a missing asset leaves null.
            Set(gear, "menuData", Resources.Load<PrebuiltMenuData>("PrebuiltMenuData"));
            Set(gear, "testGearParent", gearParent);
            Set(gear, "inspectionStateParent", inspections);
            // The gear list starts empty, and toggles for it are copied from this prefab.
            Set(gear, "testGearUI", new TestGearUI { TestGear = new(), toggleBuildPoint = gearParent, togglePrefab = Prefab<ToggleTestGear>("TestGearToggle", t =>
            {
                // The gear's name and expiry on the toggle itself (a person ticks it by its name).
                var toggle = Child<Toggle>(t, "testGear");
                Set(t, "toggle", toggle);
                Set(t, "testGearName", Child<TextMeshProUGUI>(toggle, "name"));
                Set(t, "date", Child<TextMeshProUGUI>(toggle, "expiry"));
            }) });
            Set(gear, "calibrationUI", Holder(new CalibrationInspectionUI(), inspections));
            return view;
        }

        public static void Cells<T>(T row) where T : GraphRow
        {
            Holder(row, row);
            // Each piece's field and each label's text is the child named after it, e.g. piece
            // "found" reads child "found".
            foreach (var piece in row.GetComponentsInChildren<GraphPiece>()) piece.value = Child<TMP_InputField>(piece, piece.name);
            foreach (var label in row.GetComponentsInChildren<GraphPieceLabel>()) label.value = Child<TextMeshProUGUI>(label, label.name);
        }

        /// <summary>
        /// Each option becomes a button named and labelled by its text, kept in the given order, so
        /// "N/O" is option 0.
        /// </summary>
        public static void Radio(RadioMenu radio, RadioMenu.RadioMenuType type, params string[] options)
        {
            radio.MenuType = type;
            radio.associatedOptions = new List<Button>();
            foreach (var o in options) radio.associatedOptions.Add(ImageButton(radio, o, o));
        }
    }
}
