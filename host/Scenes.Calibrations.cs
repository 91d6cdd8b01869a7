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
    static partial void Calibrations()
    {
        var panel = Get<CreateCalibrationPanel>();
        panel.ModalTitle = "NEW CALIBRATION";
        panel.contextOptions = Options(SaveChanges, DiscardChanges, Attach, ContextOptions.ContextOption.Finalize);
        panel.revisitCalibrationContext = new UIPanel.OverrideContext { overrideTitle = "CALIBRATION", availableOptions = Options(SaveChanges, DiscardChanges, Attach, ContextOptions.ContextOption.Finalize) };
        Cal.Set(panel, "autofillOutputToggle", Child<Toggle>(panel, "autofillOutputAsLeft"));

        // The graph: a title row per mode over the rows it builds from its row prefabs.
        var graph = Child<GraphCreation>(panel, "graph");
        graph.builtPoint = Child<RectTransform>(graph, "rows");
        graph.titleElementsByCalibration = new Dictionary<Mode, List<GameObject>>
        {
            [Mode.transmitter] = new() { Cal.Text(graph, "INPUT % | INPUT | IDEAL | FOUND | FOUND UNITS | FOUND HMI | ERROR | PASS | LEFT | LEFT UNITS | LEFT HMI | ERROR | PASS").gameObject },
            [Mode.controlValve] = new() { Cal.Text(graph, "INPUT % | INPUT | IDEAL % | FOUND % | FOUND LOOP | FOUND SCADA | ERROR | PASS | LEFT % | LEFT LOOP | LEFT SCADA | ERROR | PASS").gameObject },
            [Mode.digitalSwitch] = new() { Cal.Text(graph, "SIMULATED | FOUND LOCAL | FOUND HMI | PASS | LEFT LOCAL | LEFT HMI | PASS").gameObject },
        };

        var transmitter = Cal.View<TransmitterView>(panel, graph, "transmitter");
        var valve = Cal.View<ControlValveView>(panel, graph, "controlValve");
        var digital = Cal.View<DigitalSwitchView>(panel, graph, "digitalSwitch", "maxPermissableError", "inputRangeMin", "inputRangeMax", "outputRangeMin", "outputRangeMax");
        panel.equipmentViewsByMode = new Dictionary<Mode, EquipmentView> { [Mode.transmitter] = transmitter, [Mode.controlValve] = valve, [Mode.digitalSwitch] = digital };

        InstrumentUtil.SetDropdownOptions(transmitter.failoutputValue, Menu.transmitterFailOutputs);
        transmitter.temperatureCalibrationUnit.AddOptions(new List<string> { "°C", "°F" });
        InstrumentUtil.SetDropdownOptions(valve.airPresureUnit, Menu.pressureUnits);
        foreach (var unit in new[] { transmitter.inputValue, transmitter.outputValue, valve.inputUnitValue, valve.outputUnitValue })
            InstrumentUtil.SetDropdownOptions(unit.dropdown, Menu.units);
        Cal.Radio(digital.normalRadio, RadioMenu.RadioMenuType.Normal, "N/O", "N/C");
        Cal.Radio(digital.failRadio, RadioMenu.RadioMenuType.Fail, "OPEN", "CLOSED", "HOLD LAST");
        foreach (var (view, field, label) in new (Component, string, string)[] { (transmitter, "addCalibrationPoint", "ADD POINT"), (valve, "addCalibrationPoint", "ADD POINT"),
            (digital, "addCalibrationPoint", "ADD POINT"), (digital, "removeCalibrationPoint", "REMOVE POINT"), (digital, "autofill", "AUTOFILL") })
            Cal.Label((Button)Cal.Get(view, field), label);

        // The row prefabs: each cell a child of its own, its field or text named after it (the transmitter
        // rows read the transmitter view).
        Cal.Set(graph, "transmitterRow", Prefab<GraphRowTransmitter>("TransmitterRow", r => { Cal.Set(r, "view", transmitter); Cal.Cells(r); }));
        Cal.Set(graph, "controlValveRow", Prefab<GraphRowControlValve>("ControlValveRow", r => Cal.Cells(r)));
        Cal.Set(graph, "digitalSwitchRow", Prefab<GraphRowDigitalSwitch>("DigitalSwitchRow", r =>
        {
            Holder(r, r);
            foreach (var t in new[] { r.foundLocal, r.foundHMI, r.leftLocal, r.leftHMI })
                Child<TextMeshProUGUI>(t.toggle = Child<Toggle>(t, t.name), "label").text = t.name;
        }));

        // The signature panel: the pad to draw on, its clear button and the picture it shows.
        var signature = Get<SignaturePanel>();
        signature.ModalTitle = "SIGNATURE";
        signature.contextOptions = Options(ContextOptions.ContextOption.Finalize, DiscardChanges);
        var pad = Child<SignaturePad>(signature, "signaturePad");
        pad.drawingArea = pad.gameObject.AddComponent<RectTransform>();
        pad.drawingArea.sizeDelta = new Vector2(400, 150);
        pad.signatureImage = pad.gameObject.AddComponent<RawImage>();
        Cal.Set(pad, "resetSignature", Cal.Button(pad, "resetSignature", "CLEAR"));
        Cal.Set(signature, "signaturePad", pad);

        // The photo panel: its attach button, the list it builds and the photo prefab.
        var attach = Get<AttachPanel>();
        attach.ModalTitle = "ATTACH PHOTOGRAPHS";
        attach.contextOptions = Options(Back);
        attach.attachPhotograph = Cal.Button(attach, "attachPhotograph", "ATTACH PHOTOGRAPH");
        Cal.Set(attach, "photographBuildPoint", Child<RectTransform>(attach, "photographs"));
        Cal.Set(attach, "photograph", Prefab<UIAttachedPhotograph>("Photograph", p =>
        {
            Cal.Set(p, "rotateLeft", Cal.Button(p, "rotateLeft", "ROTATE LEFT"));
            Cal.Set(p, "rotateRight", Cal.Button(p, "rotateRight", "ROTATE RIGHT"));
            Cal.Set(p, "deleteQuery", Cal.Button(p, "deleteQuery", "DELETE"));
            Cal.Set(p, "cancelDelete", Cal.Button(p, "cancelDelete", "CANCEL"));
            Cal.Set(p, "inputField", Child<TMP_InputField>(p, "comment"));
            var status = Child<UIAttachedPhotographFileStatus>(p, "fileStatus");
            foreach (var (type, copy) in new[] { (UIAttachedPhotographFileStatus.StatusType.uploading, "Uploading"), (UIAttachedPhotographFileStatus.StatusType.inCloud, "In the cloud"),
                (UIAttachedPhotographFileStatus.StatusType.downloading, "Downloading"), (UIAttachedPhotographFileStatus.StatusType.noInternetToDownload, "No internet to download"),
                (UIAttachedPhotographFileStatus.StatusType.noInternetToUpload, "No internet to upload"), (UIAttachedPhotographFileStatus.StatusType.foundLocaly, "Found locally") })
                status.detailyByType[type] = new UIAttachedPhotographFileStatus.StatusDetail { copy = copy };
            Cal.Set(p, "fileStatus", status);
        }));

        var viewer = Get<ViewPDFPanel>();
        viewer.ModalTitle = "VIEW PDF";
        viewer.contextOptions = Options(Back);

        // The inspection tag's add-calibration button and its previous-activities list.
        var search = Get<SearchPanel>();
        var tag = search.assetInspectionTag ??= Child<UIAssetInspectionTag>(search, "assetInspectionTag");
        Cal.Label(Cal.Child<Button>(tag, "addNewCalibration"), "ADD CALIBRATION");
        var previous = tag.previousCalibrations ??= Child<UIActionMenuPreviousCalibrations>(tag, "previousCalibrations");
        Cal.Set(previous, "buildPoint", Child<RectTransform>(previous, "activities").gameObject);
        var none = Child<CanvasGroup>(previous, "noCalibrations");
        Child<TextMeshProUGUI>(none, "text").text = "NO PREVIOUS ACTIVITIES";
        Cal.Set(previous, "noCalibrations", none);
        var filter = Child<UIActionMenuPreviousCalibrationsViewSelect>(previous, "viewSelect");
        foreach (var (v, label) in new[] { (UIActionMenuPreviousCalibrationsViewSelect.ViewSelect.all, "ALL"),
            (UIActionMenuPreviousCalibrationsViewSelect.ViewSelect.calibrationsOnly, "CALIBRATIONS"), (UIActionMenuPreviousCalibrationsViewSelect.ViewSelect.checksheetsOnly, "CHECKSHEETS") })
        {
            var b = Cal.Button(filter, "view" + v, label);
            filter.buttonsByViewSelect[v] = new UIActionMenuPreviousCalibrationsViewSelectDataSet { button = b, backing = b.gameObject.AddComponent<ProceduralImage>(), title = b.GetComponentInChildren<TMP_Text>() };
        }
        Cal.Set(previous, "viewSelect", filter);
        Cal.Set(previous, "calibrationSets", Prefab<UIActionMenuCalibration>("PreviousActivity", m =>
        {
            foreach (var (field, label) in new[] { ("rawDataButton", "RAW DATA"), ("pdfButton", "VIEW PDF"), ("checksheetButton", "VIEW CHECKSHEET"), ("deleteButton", "DELETE") })
                Cal.Set(m, field, Cal.Button(m, field, label));
            var pages = Child<RectTransform>(m, "buttonBase"); // the page buttons, shown when a row holds several PDFs
            Cal.Set(m, "buttonBase", pages);
            Cal.Set(m, "leftButtonPDF", Cal.Button(pages, "leftButtonPDF", "<"));
            Cal.Set(m, "rightButtonPDF", Cal.Button(pages, "rightButtonPDF", ">"));
            Holder(m, m);
        }));

        Get<ToastPanel>().toastContentByType[ToastPanel.ToastType.NewCalibrationAdded] = new ToastContent { content = "New calibration added" };
    }

    /// <summary>The calibrations' scene data helpers.</summary>
    static class Cal
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static FieldInfo Field(System.Type t, string name)
        {
            for (; t != null; t = t.BaseType)
                if (t.GetField(name, Fields | BindingFlags.DeclaredOnly) is FieldInfo f) return f;
            throw new System.MissingFieldException(name);
        }

        public static void Set(object o, string name, object value) => Field(o.GetType(), name).SetValue(o, value);
        public static object Get(object o, string name) => Field(o.GetType(), name).GetValue(o);

        /// <summary>A component field of the scene's object; one left empty gets its child now.</summary>
        public static T Child<T>(Component o, string name) where T : Component
        {
            if (Get(o, name) is T value && value != null) return value;
            var made = Scenes.Child<T>(o, name);
            Set(o, name, made);
            return made;
        }

        /// <summary>A view of the panel: every field its own child (the graph shared), its own test-gear list.</summary>
        public static T View<T>(CreateCalibrationPanel panel, GraphCreation graph, string name, params string[] absent) where T : EquipmentView
        {
            var view = Scenes.Child<T>(panel, name);
            view.gameObject.SetActive(false);
            view.graphCreation = graph;
            foreach (var field in absent) Set(view, field, Missing<TMP_InputField>(view)); // fields the view's layout lacks
            foreach (var f in typeof(T).GetFields(Fields))
                if (f.FieldType == typeof(UIManualUnitToggle))
                {
                    // A unit: its list, or its own text when "manual" is on (named after the field, for the host).
                    var unit = Scenes.Child<UIManualUnitToggle>(view, f.Name);
                    Set(unit, "dropdown", Scenes.Child<TMP_Dropdown>(unit, f.Name + "List"));
                    Set(unit, "inputField", Scenes.Child<TMP_InputField>(unit, f.Name + "Text"));
                    Set(unit, "manualSetToggle", Scenes.Child<Toggle>(unit, f.Name + "Manual"));
                    f.SetValue(view, unit);
                }
            Holder(view, view);
            Set(view.lastUsedDate, "targetField", view.date);
            var gear = view.testGear;
            var gearParent = Scenes.Child<RectTransform>(gear, "testGear");
            var inspections = Scenes.Child<RectTransform>(gear, "inspections");
            Set(gear, "menuData", Resources.Load<PrebuiltMenuData>("PrebuiltMenuData"));
            Set(gear, "testGearParent", gearParent);
            Set(gear, "inspectionStateParent", inspections);
            Set(gear, "testGearUI", new TestGearUI { TestGear = new(), toggleBuildPoint = gearParent, togglePrefab = Prefab<ToggleTestGear>("TestGearToggle", t =>
            {
                // The gear's name and expiry on the toggle itself (a person ticks it by its name).
                var toggle = Scenes.Child<Toggle>(t, "testGear");
                Set(t, "toggle", toggle);
                Set(t, "testGearName", Scenes.Child<TextMeshProUGUI>(toggle, "name"));
                Set(t, "date", Scenes.Child<TextMeshProUGUI>(toggle, "expiry"));
            }) });
            Set(gear, "calibrationUI", Holder(new CalibrationInspectionUI(), inspections));
            return view;
        }

        /// <summary>A reference the view leaves unassigned: Unity reads it as null, and the loader leaves it so.</summary>
        static T Missing<T>(Component parent) where T : Component
        {
            var c = Scenes.Child<T>(parent, "missing");
            Object.DestroyImmediate(c.gameObject);
            return c;
        }

        public static void Cells<T>(T row) where T : GraphRow
        {
            Holder(row, row);
            foreach (var piece in row.GetComponentsInChildren<GraphPiece>()) piece.value = Scenes.Child<TMP_InputField>(piece, piece.name);
            foreach (var label in row.GetComponentsInChildren<GraphPieceLabel>()) label.value = Scenes.Child<TextMeshProUGUI>(label, label.name);
        }

        public static void Radio(RadioMenu radio, RadioMenu.RadioMenuType type, params string[] options)
        {
            radio.MenuType = type;
            radio.associatedOptions = new List<Button>();
            foreach (var o in options) radio.associatedOptions.Add(Button(radio, o, o));
        }

        public static Button Button(Component parent, string name, string label)
        {
            var b = Scenes.Child<Image>(parent, name).gameObject.AddComponent<Button>();
            Scenes.Child<TextMeshProUGUI>(b, "label").text = label;
            return b;
        }

        public static void Label(Button b, string text)
        {
            if (b.GetComponent<Image>() == null) b.gameObject.AddComponent<Image>();
            (b.GetComponentInChildren<TMP_Text>(true) ?? Scenes.Child<TextMeshProUGUI>(b, "label")).text = text;
        }

        public static TMP_Text Text(Component parent, string text)
        {
            var t = Scenes.Child<TextMeshProUGUI>(parent, "titles");
            t.text = text;
            return t;
        }
    }
}
