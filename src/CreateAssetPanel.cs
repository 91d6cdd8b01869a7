using Newtonsoft.Json;
using Realms;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Unisave;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Editor panel for one instrument record; createAsset decides whether a save adds a new
/// InstrumentObject or writes onto the selected one.
/// </summary>
public class CreateAssetPanel : UIPanel
{
    /// <summary>
    /// Built form items keyed by FormMakeupItem.key; every lookup by key below throws if the
    /// template lacks that key, and a duplicate key in the template throws on Add.
    /// </summary>
    public Dictionary<string, FormItem> inplayFormItems = new Dictionary<string, FormItem>();

    [SerializeField]
    UIFillableContent contentPanel;

    [SerializeField]
    UIFillableContentScrollview scrollView;

    [SerializeField]
    Transform buildPoint;

    [SerializeField]
    FormMakeup baseFormTemplate;

    bool createAsset = false;

    List<UIFillableContent> contents = new List<UIFillableContent>();

    public Dictionary<FormMakeupItem.FormType, FormItem> makeupPrefabsByType;

    InstrumentObject increationObject;

    [SerializeField]
    FormDerived equipmentCode;

    public override void Show(bool show = true)
    {
        base.Show(show);
        BuildMenus(Constants.mobileBuild);
    }

    public void CreateNewAsset()
    {
        createAsset = true;
    }

    /// <summary>
    /// Rebuilds every form item from the template, so any values shown before are lost; Set must
    /// run after this to fill them.
    /// </summary>
    public void BuildMenus(bool mobile = true)
    {
        // Old children and both lookups are cleared before building, otherwise CreateItem would
        // hit duplicate keys on the second Show.
        Util.DestroyChildren(buildPoint);
        inplayFormItems.Clear();
        contents.Clear();

        if (mobile)
        {
            CreateSingleScrollView();
        }
        else
        {
            CreatePanels();
        }
        // Listeners are hooked only after all items exist, because OnCreation looks up
        // equipmentCode and tagIdentifier by key.
        this.OnCreation();
    }

    public override void ClosePanel()
    {
        base.ClosePanel();
        this.OnPanelClose();
        // 9999 is passed on close in place of a sibling index, the same parameter CheckID sets
        // with a signed index.
        controller.UpdateContextButtonWithCustomParameter(ContextOptions.ContextOption.SaveChanges, 9999);
    }


    /// <summary>
    /// Called when the equipment code changes; e.Key fills the description and e.Value.Item2 the
    /// calibration point count.
    /// </summary>
    internal void OnCodeUpdated(KeyValuePair<string, Tuple<string, int>> e)
    {
        FormInput calibPoints = inplayFormItems["calibrationPoints"] as FormInput;
        // On an existing asset a point count the user already typed is kept; it is overwritten
        // only when empty or while creating.
        if(calibPoints.GetStringValue().Length == 0 || createAsset)
        {
            calibPoints.SetValue(e.Value.Item2.ToString());
        }
        ((FormInput)inplayFormItems["description"]).SetValue(e.Key);
    }

    /// <summary>
    /// Desktop layout: fills panels in order and starts a new panel whenever AddItem reports the
    /// current one is full.
    /// </summary>
    void CreatePanels()
    {
        UIFillableContent currentPanel = UnityEngine.Object.Instantiate(contentPanel, buildPoint);
        contents.Add(currentPanel);
        // Layout is forced now so the new panel has a real size before AddItem measures whether
        // items fit.
        LayoutRebuilder.ForceRebuildLayoutImmediate(buildPoint.GetComponent<RectTransform>());

        foreach (var item in baseFormTemplate.formMakeup)
        {
            var itemInstantiation = CreateItem(item);

            if (!currentPanel.AddItem(itemInstantiation.self))
            {
                currentPanel = UnityEngine.Object.Instantiate(contentPanel, buildPoint);
                LayoutRebuilder.ForceRebuildLayoutImmediate(buildPoint.GetComponent<RectTransform>());
                // The item that overflowed goes into the fresh panel; its return value is not
                // checked, so an item too tall for an empty panel is still placed there.
                currentPanel.AddItem(itemInstantiation.self);
                contents.Add(currentPanel);
            }
        }

        // Splits the panel width evenly, e.g. 1200 wide over 3 panels gives 400 each; contents
        // always holds at least one panel here.
        float size = GetComponent<RectTransform>().rect.width / contents.Count;

        foreach (var item in contents)
        {
            item.layoutElement.minWidth = size;
            item.self.sizeDelta = new Vector2(size, item.self.sizeDelta.y);
        }
    }

    /// <summary>
    /// Runs on every keystroke in the tag field and marks the tag as a problem if another active
    /// instrument at the same client, site and plant already uses it.
    /// </summary>
    public void CheckID(string enteredTag)
    {
        // When editing, keeping the instrument's own tag is not a clash with itself.
        bool ownTag = false;
        if (!createAsset)
        {
            //if client or selection is null, this calling before realm object creation, so early out
            InstrumentObject selected = InspecRealm.instance.GetSelectedInstrument();
            if(selected != null)
            {
                // Comparison ignores case, so "PT-01" and "pt-01" count as the same tag here and
                // in the query below.
                ownTag = selected.tagIdentifier.Equals(enteredTag, StringComparison.OrdinalIgnoreCase);
            }
        }


        string client = SystemState.boundValues[SystemState.Position.Open];
        string site = SystemState.boundValues[SystemState.Position.Site];
        string plant = SystemState.boundValues[SystemState.Position.Plant];

        // Inactive instruments are skipped, so a tag held only by an inactive record can be
        // reused.
        bool isTagUsed = !ownTag && InspecRealm.instance.CurrentRealm
            .All<InstrumentObject>()
            .Any(instrument => instrument.isActive &&
                       instrument.clientIdentifier.Equals(client, StringComparison.OrdinalIgnoreCase) &&
                       instrument.siteIdentifier.Equals(site, StringComparison.OrdinalIgnoreCase) &&
                       instrument.plantIdentifier.Equals(plant, StringComparison.OrdinalIgnoreCase) &&
                       instrument.tagIdentifier.Equals(enteredTag, StringComparison.OrdinalIgnoreCase));

        if (isTagUsed)
        {
            Debug.LogWarning($"Tag '{enteredTag}' is already in use by an active instrument in client '{client}', site '{site}', plant '{plant}'.");
            (inplayFormItems["tagIdentifier"] as FormInput).SetProblem($"TAG ALREADY USED: {site}\\{plant}");
            // A positive sibling index goes to the save button on a clash and the negated index
            // when clear; the controller reads the sign.
            controller.UpdateContextButtonWithCustomParameter(ContextOptions.ContextOption.SaveChanges, this.transform.GetSiblingIndex());
        }
        else
        {
            (inplayFormItems["tagIdentifier"] as FormInput).SetProblemResolved();
            // For the panel at sibling index 0 this sends 0 in both cases, so the sign carries no
            // state there.
            controller.UpdateContextButtonWithCustomParameter(ContextOptions.ContextOption.SaveChanges, -this.transform.GetSiblingIndex());
        }
    }

    /// <summary>
    /// Mobile layout: all items go into one scroll view in template order.
    /// </summary>
    void CreateSingleScrollView()
    {
        UIFillableContentScrollview scrollView = UnityEngine.Object.Instantiate(this.scrollView, buildPoint);
        foreach (var item in baseFormTemplate.formMakeup)
        {
            CreateItem(item).transform.SetParent(scrollView.builtPoint);
        }
    }

    /// <summary>
    /// Instantiates the prefab mapped to the item's form type, registers it under its key and
    /// passes the template entry to the matching Set.
    /// </summary>
    FormItem CreateItem(FormMakeupItem item)
    {
        // makeupPrefabsByType must hold every form type used by the template, or the lookup
        // throws.
        FormItem instantiation = UnityEngine.Object.Instantiate(makeupPrefabsByType[item.formType]);
        inplayFormItems.Add(item.key, instantiation);
        if (item.formType == FormMakeupItem.FormType.inputSmall || item.formType == FormMakeupItem.FormType.inputLarge)
        {
            ((FormInput)instantiation).Set(item);
        }
        else if (item.formType == FormMakeupItem.FormType.dropdown)
        {
            ((FormDropdown)instantiation).Set(item);
        }
        else if (item.formType == FormMakeupItem.FormType.boolean)
        {
            ((FormBoolean)instantiation).Set(item);
        }
        else if(item.formType == FormMakeupItem.FormType.range)
        {
            ((FormRange)instantiation).Set(item);
        }
        else if (item.formType == FormMakeupItem.FormType.derived)
        {
            ((FormDerived)instantiation).Set(item);
        }
        // Item key is appended to the object name so instances can be told apart in the hierarchy.
        instantiation.name += item.key;
        return instantiation;
    }

    public override void SendAction(ContextOptions.ContextOption option)
    {
        Debug.Log("!" + option);
        if (option == ContextOptions.ContextOption.SaveChanges)
        {
            // Toast reads createAsset after SaveAndClose, which does not reset it, so the message
            // matches the mode the save used.
            SaveAndClose();
            if (createAsset)
            {
                ToastPanel.Toast(ToastPanel.ToastType.NewAssetCreated);
            }
            else
            {
                ToastPanel.Toast(ToastPanel.ToastType.AssetModified);
            }
        }
        else if (option == ContextOptions.ContextOption.DiscardChanges)
        {
            if (createAsset)
                SystemState.boundAsset = null;
            ClosePanel();
        }
        else if (option == ContextOptions.ContextOption.Delete)
        {
            ModalPanel.instance.ShowModal(
                    "Are you sure you want to delete the asset: " + InspecRealm.instance.GetSelectedInstrument().tagIdentifier,
                    "Delete",
                    () =>
                    {
                        // Selected instrument is read again inside the callback, when Delete is
                        // confirmed, not when the modal opened.
                        InspecRealm.instance.DeleteInstrument(InspecRealm.instance.GetSelectedInstrument().ID);
                        ClosePanel();
                        Util.EnableCanvasGroup(ContextTarget.GetPanel<SearchPanel>().assetInspectionTag.canvasGroup, false);
                    },
                    "Cancel",
                    () => { });
        }
    }

    /// <summary>
    /// Fills the form from a stored instrument and switches to edit mode; must be called after
    /// BuildMenus has created the items.
    /// </summary>
    internal void Set(InstrumentObject i)
    {
        createAsset = false;
        //meta
        inplayFormItems["tagIdentifier"].SetValue(i.tagIdentifier);
        inplayFormItems["manufacturer"].SetValue(i.manufacturer);
        inplayFormItems["model"].SetValue(i.model);
        inplayFormItems["serialNumber"].SetValue(i.serialNumber);
        inplayFormItems["productContact"].SetValue(i.productContact);
        inplayFormItems["supplier"].SetValue(i.supplier);
        inplayFormItems["alternativePart"].SetValue(i.alternativePart);
        inplayFormItems["spareRequired"].SetValue(i.spareRequired);
        inplayFormItems["location"].SetValue(i.location);
        inplayFormItems["subArea"].SetValue(i.subArea);
        inplayFormItems["drawingReference"].SetValue(i.drawingReference);
        inplayFormItems["range"].SetValue(i.range, i.rangeValue);
        inplayFormItems["mechanicalConnection"].SetValue(i.mechanicalConnection);
        inplayFormItems["fluid"].SetValue(i.fluid);
        inplayFormItems["plcFailState"].SetValue(i.plcFailState);
        inplayFormItems["calibrationDueEveryXMonthes"].SetValue(i.calibrationDueEveryXMonthes.ToString());
        inplayFormItems["tagDescription"].SetValue(i.tagDescription);

        // equipmentCode can be null, in which case null is passed to SetValue.
        inplayFormItems["equipmentCode"].SetValue(i.equipmentCode?.ToString());
        inplayFormItems["calibrationPoints"].SetValue(i.calibrationPoints.ToString());
        inplayFormItems["tagDescription"].SetValue(i.tagDescription);
        inplayFormItems["description"].SetValue(i.description);
        inplayFormItems["servicesNotes"].SetValue(i.servicesNotes);
        inplayFormItems["additonalComments"].SetValue(i.additonalComments);

        inplayFormItems["inputSourceNotes"].SetValue(i.inputSourceNotes);
        inplayFormItems["outputSourceNotes"].SetValue(i.outputSourceNotes);
    }

    /// <summary>
    /// Writes the form into the new or selected instrument inside one Realm write, then closes.
    /// </summary>
    public void SaveAndClose()
    {
        InstrumentObject targetObject; // hold a reference to the object being saved/edited

        Realm realm = InspecRealm.instance.CurrentRealm;

        if (createAsset)
            targetObject = new InstrumentObject();
        else
            targetObject = InspecRealm.instance.GetSelectedInstrument();

        Debug.Log("pre write " + InspecRealm.instance.GetMatchingInstruments().Count);
        realm.Write(() =>
        {
            // New object is added inside the write transaction, since Realm only allows managed
            // changes there; properties set after Add persist.
            if (createAsset)
                realm.Add(targetObject);

            // Location comes from the current bound client, site and plant, so editing an asset
            // while bound elsewhere moves it.
            targetObject.clientIdentifier = SystemState.boundValues[SystemState.Position.Open];
            targetObject.siteIdentifier = SystemState.boundValues[SystemState.Position.Site];
            targetObject.plantIdentifier = SystemState.boundValues[SystemState.Position.Plant];
            targetObject.tagIdentifier = inplayFormItems["tagIdentifier"].GetStringValue();
            targetObject.manufacturer = inplayFormItems["manufacturer"].GetStringValue();
            targetObject.model = inplayFormItems["model"].GetStringValue();
            targetObject.serialNumber = inplayFormItems["serialNumber"].GetStringValue();
            targetObject.productContact = inplayFormItems["productContact"].GetStringValue();
            targetObject.supplier = inplayFormItems["supplier"].GetStringValue();
            targetObject.alternativePart = inplayFormItems["alternativePart"].GetStringValue();
            targetObject.spareRequired = inplayFormItems["spareRequired"].GetStringValue();
            targetObject.location = inplayFormItems["location"].GetStringValue();
            targetObject.subArea = inplayFormItems["subArea"].GetStringValue();
            targetObject.drawingReference = inplayFormItems["drawingReference"].GetStringValue();
            Tuple<Vector2, string> rangeValue = inplayFormItems["range"].GetRangeValue();
            targetObject.range = rangeValue.Item1;
            targetObject.rangeValue = rangeValue.Item2;
            targetObject.mechanicalConnection = inplayFormItems["mechanicalConnection"].GetStringValue();
            targetObject.fluid = inplayFormItems["fluid"].GetStringValue();
            targetObject.plcFailState = inplayFormItems["plcFailState"].GetStringValue();
            targetObject.calibrationDueEveryXMonthes = inplayFormItems["calibrationDueEveryXMonthes"].GetIntValue();
            targetObject.equipmentCode = inplayFormItems["equipmentCode"].GetStringValue();
            targetObject.calibrationPoints = inplayFormItems["calibrationPoints"].GetIntValue();
            targetObject.tagDescription = inplayFormItems["tagDescription"].GetStringValue();

            targetObject.description = inplayFormItems["description"].GetStringValue();
            targetObject.additonalComments = inplayFormItems["additonalComments"].GetStringValue();
            targetObject.servicesNotes = inplayFormItems["servicesNotes"].GetStringValue();

            targetObject.inputSourceNotes = inplayFormItems["inputSourceNotes"].GetStringValue();
            targetObject.outputSourceNotes = inplayFormItems["outputSourceNotes"].GetStringValue();

        });
        Debug.Log("post write " + InspecRealm.instance.GetMatchingInstruments().Count);
        if (createAsset)
        {
            // ID is read after the write, once the new object is managed, and becomes the selected
            // asset.
            SystemState.selectedAssetID = targetObject.ID;
            SystemState.boundValues[SystemState.Position.Asset] = targetObject.tagIdentifier;
            SystemState.OnDomainUpdated(targetObject.tagIdentifier, SystemState.Position.Asset);
        }
        ClosePanel();
    }
}


public static class CreateAssetPanelGears
{
    /// <summary>
    /// Subscribes the panel to equipment code and tag changes; OnPanelClose must remove both or a
    /// rebuilt form keeps the old handlers.
    /// </summary>
    public static void OnCreation(this CreateAssetPanel panel)
    {
        FormDerived checkFordaddingonce = panel.inplayFormItems["equipmentCode"] as FormDerived;

        // Unity object bool check, so a missing or wrongly typed item is skipped instead of
        // throwing.
        if (checkFordaddingonce)
        {
            checkFordaddingonce.onEquipmentUpdated += panel.OnCodeUpdated;
        }


        FormInput tagValidator = panel.inplayFormItems["tagIdentifier"] as FormInput;

        if (tagValidator)
        {
            tagValidator.formInput.onValueChanged.AddListener(panel.CheckID);
        }
    }
    public static void OnPanelClose(this CreateAssetPanel panel)
    {
        FormDerived checkFordaddingonce = panel.inplayFormItems["equipmentCode"] as FormDerived;

        if (checkFordaddingonce)
        {
            checkFordaddingonce.onEquipmentUpdated -= panel.OnCodeUpdated;
        }

        FormInput tagValidator = panel.inplayFormItems["tagIdentifier"] as FormInput;

        if (tagValidator)
        {
            tagValidator.formInput.onValueChanged.RemoveListener(panel.CheckID);
        }
    }
}
