using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Inspection panel for the selected asset; it stays non-interactive until an instrument is first
/// selected, and swaps between the general action buttons and the checksheet buttons.
/// </summary>
public class UIAssetInspectionTag : MonoBehaviour
{
    [SerializeField] Button addNewAsset;
    [SerializeField] Button removeAsset;
    [SerializeField] Button printSticker;
    [SerializeField] Button modifyAsset;
    [SerializeField] Button attachCalibration;
    [SerializeField] Button addNewCalibration;
    [SerializeField] Button addNewTask;
    [SerializeField] Button addHACheckSheet;
    [SerializeField] Button addLoopCheckSheet;
    [SerializeField] Button addJunctionBoxCheckSheet;
    [SerializeField] Button addPressureCheckSheet;
    [SerializeField] Button addTemperatureCheckSheet;
    [SerializeField] Button addLevelCheckSheet;
    [SerializeField] Button addFlowMeterCheckSheet;
    [SerializeField] Button addControlValveCheckSheet;
    [SerializeField] Button expandChecksheetView;

    [SerializeField] List<Button> nonChecksheetButtons;
    [SerializeField] List<Button> checkSheetButtons;

    [SerializeField] CheckSheetScriptable addJunctionBoxScriptable;
    [SerializeField] CheckSheetScriptable addPressureScriptable;
    [SerializeField] CheckSheetScriptable addTemperatureScriptable;
    [SerializeField] CheckSheetScriptable addLevelCheckScriptable;
    [SerializeField] CheckSheetScriptable addFlowMeterScriptable;
    [SerializeField] CheckSheetScriptable addControlValveScriptable;

    [SerializeField] public UIActionMenuPreviousCalibrations previousCalibrations;                                                                                      

    [SerializeField] TMP_Text assetID;
    [SerializeField] TMP_Text checksheetText;
    [SerializeField] public CanvasGroup canvasGroup;
    [SerializeField] UIPanel.OverrideContext modifyPanelOverrideContext;

    [SerializeField] SystemState s;

    /// <summary>
    /// Listeners are added here and never removed, so this object is expected to live as long as
    /// the static SystemState events it subscribes to.
    /// </summary>
    void Start()
    {
        previousCalibrations.Initalize();

        addNewAsset.onClick.AddListener(CreateNewAsset);
        printSticker.onClick.AddListener(() => PrintSticker());
        modifyAsset.onClick.AddListener(() => ModifyAsset());
        attachCalibration.onClick.AddListener(() => AttachCalibration());
        addNewCalibration.onClick.AddListener(() => AddNewCalibration());
        addNewTask.onClick.AddListener(() => AttachTask());
        addHACheckSheet.onClick.AddListener(() => CreateCheckSheet(CreateCheckSheetPanel.CheckSheetTypes.HazardousArea));
        addLoopCheckSheet.onClick.AddListener(() => CreateCheckSheet(CreateCheckSheetPanel.CheckSheetTypes.Loop));

        // Generic checksheets differ only by the scriptable passed, so each of these buttons needs
        // its scriptable assigned in the inspector, otherwise it falls into the non-generic branch
        // of CreateCheckSheet.
        addJunctionBoxCheckSheet.onClick.AddListener(() => CreateCheckSheet(CreateCheckSheetPanel.CheckSheetTypes.Generic, addJunctionBoxScriptable));
        addPressureCheckSheet.onClick.AddListener(() => CreateCheckSheet(CreateCheckSheetPanel.CheckSheetTypes.Generic, addPressureScriptable));
        addTemperatureCheckSheet.onClick.AddListener(() => CreateCheckSheet(CreateCheckSheetPanel.CheckSheetTypes.Generic, addTemperatureScriptable));
        addLevelCheckSheet.onClick.AddListener(() => CreateCheckSheet(CreateCheckSheetPanel.CheckSheetTypes.Generic, addLevelCheckScriptable));
        addFlowMeterCheckSheet.onClick.AddListener(() => CreateCheckSheet(CreateCheckSheetPanel.CheckSheetTypes.Generic, addFlowMeterScriptable));
        addControlValveCheckSheet.onClick.AddListener(() => CreateCheckSheet(CreateCheckSheetPanel.CheckSheetTypes.Generic, addControlValveScriptable));

        removeAsset.onClick.AddListener(DeleteAsset);
        Util.EnableCanvasGroup(canvasGroup, false);

        // On mobile builds the calibration buttons are hidden, so their listeners can never fire
        // there.
        if (Constants.mobileBuild)
        {
            attachCalibration.gameObject.SetActive(false);
            addNewCalibration.gameObject.SetActive(false);
        }

        expandChecksheetView.onClick.AddListener(ToggleViewChecksheet);

        // Runs after the listeners are added, so the panel opens showing the general buttons with
        // the checksheet buttons hidden.
        SetToDefaultButtonView();

        SystemState.OnDomainUpdated += OnDomainChange;
        SystemState.OnInstrumentSelect += OnInstrumentSelect;
        SystemState.OnInstrumentObjectSelected += OnInstrumentSelected;
    }

    void OnDestroy()
    {
        SystemState.OnDomainUpdated -= OnDomainChange;
        SystemState.OnInstrumentSelect -= OnInstrumentSelect;
        SystemState.OnInstrumentObjectSelected -= OnInstrumentSelected;
    }

    /// <summary>
    /// The delete button is shown only while an asset identifier is bound, and both this and
    /// OnDomainChange keep it in step.
    /// </summary>
    void OnInstrumentSelect(InstrumentObject i, bool updateDomain) {
        this.removeAsset.gameObject.SetActive(SystemState.boundValues[SystemState.Position.Asset] != null);
    }

    void OnDomainChange(string identifier, SystemState.Position position) {
        Debug.Log("domain change"+ SystemState.boundValues[SystemState.Position.Asset]+ " " + SystemState.boundValues[SystemState.Position.AssetInspect]);
        this.removeAsset.gameObject.SetActive(SystemState.boundValues[SystemState.Position.Asset] != null);
    }

    public void SetToDefaultButtonView() {
        checksheetText.text = "ADD CHECKSHEET";
        SetButtonsActive(nonChecksheetButtons, true);
        SetButtonsActive(checkSheetButtons, false);
    }

    /// <summary>
    /// The label text doubles as the mode flag, so changing either literal "ADD CHECKSHEET" string
    /// without the other breaks the toggle.
    /// </summary>
    void ToggleViewChecksheet() {
        bool checksheetInactive = checksheetText.text == "ADD CHECKSHEET";
        checksheetText.text = checksheetInactive ? "BACK" : "ADD CHECKSHEET";
        SetButtonsActive(nonChecksheetButtons, !checksheetInactive);
        SetButtonsActive(checkSheetButtons, checksheetInactive);
    }

    void SetButtonsActive(IEnumerable<Button> buttons, bool isActive) {
        foreach (var button in buttons) {
            button.gameObject.SetActive(isActive);
        }
    }

    /// <summary>
    /// A null scriptable means a built-in type (hazardous area or loop) chosen by the enum;
    /// otherwise the enum is ignored and the scriptable defines the sheet.
    /// </summary>
    void CreateCheckSheet(CreateCheckSheetPanel.CheckSheetTypes e, CheckSheetScriptable scriptable = null)
    {
        if (scriptable == null)
        {
            UIPanel panel = ContextTarget.ShowPanel(typeof(CreateCheckSheetPanel), false);
            CreateCheckSheetPanel checkSheetPanel = (CreateCheckSheetPanel)panel;
            checkSheetPanel.CreateCheckSheet(InspecRealm.instance.GetSelectedInstrument(), e);
        }
        else
        {
            UIPanel panel = ContextTarget.ShowPanel(typeof(CreateCheckSheetPanel), false);
            CreateCheckSheetPanel checkSheetPanel = (CreateCheckSheetPanel)panel;
            checkSheetPanel.CreateCheckSheet(InspecRealm.instance.GetSelectedInstrument(), scriptable);
        }
    }

    /// <summary>
    /// Binds an empty string rather than null, so the delete button stays visible on the next
    /// domain update even though no real asset is bound.
    /// </summary>
    void CreateNewAsset()
    {
        SystemState.boundValues[SystemState.Position.Asset] = "";
        CreateAssetPanel CreateAssetPanel = ContextTarget.GetPanel<CreateAssetPanel>();
        CreateAssetPanel.overrideContext = null;
        CreateAssetPanel.Show(true);
        CreateAssetPanel.CreateNewAsset();
    }

    /// <summary>
    /// The first selection enables the panel, which starts disabled in Start.
    /// </summary>
    void OnInstrumentSelected(InstrumentObject i) {
        Debug.Log("On instrument selected " + i.tagIdentifier);
        if (!canvasGroup.interactable) {
            Util.EnableCanvasGroup(canvasGroup, true);
        }
   
        // Rich-text layout: tag in bold black, then two tabs and the full description at 95%, then
        // on a new line the descriptive text at 70% in the accent colour, raised by 0.3em.
        string s1 = "<font=AvenirLTStd-Black SDF>";
        string e1 = "</font> \t\t";
        string s2 = "<size=95%>";
        string e2 = "</size>";
        string s3 = "\n<color=#C5D92D><voffset=0.3em><font=AvenirLTStd-Black SDF><size=70%>";
        string e3 = "</size></color></voffset>";
        assetID.text = s1 + i.tagIdentifier + e1 + s2 + InstrumentUtil.HumanReadableFullDescription(i) + e2 + s3 + InstrumentUtil.HumanReadableDescriptive(i) + e3;
        // The second argument is false, so the domain is not updated; the selector click raises
        // OnDomainUpdated itself.
        s.InstrumentSelect(i, false);
        // Every new selection returns to the general buttons even if the checksheet list was open.
        SetToDefaultButtonView();
    }

    void AddNewCalibration()
    {
        UIPanel panel = ContextTarget.ShowPanel(typeof(CreateCalibrationPanel), false);
        CreateCalibrationPanel createCalibrationPanel = (CreateCalibrationPanel)panel;
        createCalibrationPanel.Set(InspecRealm.instance.GetSelectedInstrument());
   }

    void AttachCalibration()
    {
        UIPanel panel = ContextTarget.ShowPanel(typeof(AttachPDFPanel), false);
        AttachPDFPanel attachPDFPanel = (AttachPDFPanel)panel;
    }
    void AttachTask()
    {
        TaskCreationPanel taskCreationPanel = ContextTarget.ShowPanel<TaskCreationPanel>(false);
        taskCreationPanel.Set(InspecRealm.instance.GetSelectedInstrument(), InspecRealm.instance.GetUser());
    }

    /// <summary>
    /// The bound asset identifier is set before Set so that panel edits the existing tag instead of
    /// creating a new one.
    /// </summary>
    void ModifyAsset()
    {
        UIPanel panel = ContextTarget.ShowPanel(typeof(CreateAssetPanel), modifyPanelOverrideContext);
        CreateAssetPanel createAssetPanel =(CreateAssetPanel)panel;

        InstrumentObject selected = InspecRealm.instance.GetSelectedInstrument();
        SystemState.boundValues[SystemState.Position.Asset] = selected.tagIdentifier;

        createAssetPanel.Set(selected);
    }

    /// <summary>
    /// The delete and cleanup steps run only in the confirm callback, and Cancel does nothing.
    /// </summary>
    void DeleteAsset()
    {
        ModalPanel.instance.ShowModal(
            "Are you sure you want to delete the asset: " + InspecRealm.instance.GetSelectedInstrument().tagIdentifier,
          "Delete",
          delegate
          {
              InspecRealm.instance.DeleteInstrument(InspecRealm.instance.GetSelectedInstrument().ID);
              // Disables the canvas group of the SearchPanel's own tag instance, which is not
              // necessarily this one.
              Util.EnableCanvasGroup(ContextTarget.GetPanel<SearchPanel>().assetInspectionTag.canvasGroup, false);
              // The binding is cleared before UpdatePosition and the list refresh, so both see no
              // selected asset.
              SystemState.boundValues[SystemState.Position.Asset] = null;
              SystemState.UpdatePosition(SystemState.Position.Asset, false);
              Constants.refreshAssetList();
              this.removeAsset.gameObject.SetActive(SystemState.boundValues[SystemState.Position.Asset] != null);
          },
          "Cancel",
          delegate
          {
          }
          );
    }

    void PrintSticker()
    {
        UIPanel panel = ContextTarget.ShowPanel(typeof(PrintStickerPanel),false);
        PrintStickerPanel printStickerPanel = (PrintStickerPanel) panel;
        printStickerPanel.Set(InspecRealm.instance.GetSelectedInstrument());
    }
}
