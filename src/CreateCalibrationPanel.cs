using Sirenix.OdinInspector;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Unisave.Facets;
using UnityEngine.UI;
using Realms;
using Unisave;
using TMPro;
using System.Linq;

/// <summary>
/// Records one calibration for the selected instrument: starts a fresh draft or reopens a stored
/// one, then saves or signs it into Realm.
/// </summary>
public class CreateCalibrationPanel : UIPanel, ISignable
{
    ICalibrationDataObject currentlyHeldCalibration;

    [SerializeField]
    GraphCreation graphCreation;

    [SerializeField]
    UIAddCalibrationReadWrite readWrite;

    [SerializeField]
    UIAddCalibrationData calibrationData;

    Dictionary<CalibrationModesTypes, Func<ICalibrationDataObject>> calibrationActionMap;

    public Dictionary<CalibrationModesTypes, EquipmentView> equipmentViewsByMode = new Dictionary<CalibrationModesTypes, EquipmentView>();

    CalibrationModesTypes currentCalibrationMode;

    [SerializeField]
    Toggle autofillOutputToggle;

    /// <summary>
    /// Conductor chosen in the view for the current mode; may be null, which Finalize treats as
    /// having no stored signature.
    /// </summary>
    public UserObject conductee => Util.Get(equipmentViewsByMode[currentCalibrationMode].calibrationConductor);

    public OverrideContext revisitCalibrationContext;

    [SerializeField]
    ContextSignCalibrationButton signButton;

    string linkingID;

    public override void Start()
    {
        base.Start();
        // Toggle writes a global setting, so it affects every later calibration, not only this
        // one.
        autofillOutputToggle.onValueChanged.AddListener((e) => 
        { 
            Constants.AutofillOutputAsLeft = e;
        });

        // Builds a new, unsaved data object from the view for each mode; used only when no
        // calibration is held.
        calibrationActionMap = new Dictionary<CalibrationModesTypes, Func<ICalibrationDataObject>>
        {
            { CalibrationModesTypes.controlValve, () => readWrite.GenerateCalibrationDataObject<ControlValveCalibrationDataObject>() },
            { CalibrationModesTypes.digitalSwitch, () => readWrite.GenerateCalibrationDataObject<DigitalSwitchCalibrationDataObject>() },
            { CalibrationModesTypes.transmitter, () => readWrite.GenerateCalibrationDataObject<TransmitterCalibrationDataObject>() }
        };

        foreach (var equipmentView in equipmentViewsByMode)
        {
            // The lambda captures equipmentView per loop pass, so each listener reads its own
            // view.
            equipmentView.Value.calibrationConductor.onValueChanged.AddListener((e) => 
            { 
                OnConductorChanged(Util.Get(equipmentView.Value.calibrationConductor)); 
            });
        }
    }

    public override void Show(bool show = true)
    {
        base.Show(show);
        if (!show)
        {
            foreach (var view in equipmentViewsByMode)
            {
                view.Value.gameObject.SetActive(false);
            }
        }
    }

    public override void OnOpen()
    {
        base.OnOpen();
    }

    void OnConductorChanged(UserObject userObject)
    {
        if(userObject == null)
        {
            signButton.SetSigningState(false);
            Debug.LogError("User object null when querying if signature on file");
            return;
        }
        signButton.SetSigningState(userObject.HasSignature);
    }

    private void RebuildContextIfNewPanelsExist()
    {
        revisitCalibrationContext.BuildContexts();
    }

    internal void Set(InstrumentObject boundAsset)
    {
        // New six-character linking ID ties the draft to attachments added before save.
        linkingID = Util.GetRandomCharacters(6);
        //used for save -we set this to null as the currently held is just a 'draft'
        currentlyHeldCalibration = null;
        calibrationData.revisitingCalibration = false;

        currentCalibrationMode = InstrumentUtil.GetCalibrationType(boundAsset);

        foreach (var view in equipmentViewsByMode)
        {
            view.Value.gameObject.SetActive(view.Key == currentCalibrationMode);
        }

        Constants.SetUIStateAsEquipmentOpened();

        equipmentViewsByMode[currentCalibrationMode].SetFresh(boundAsset);
        graphCreation.Set(currentCalibrationMode,true);
        OnConductorChanged(Util.Get(equipmentViewsByMode[currentCalibrationMode].calibrationConductor));
        ContextTarget.GetPanel<AttachPanel>().Set(boundAsset, linkingID);
    }

    //more likely to be revisiting
    public void Set(InstrumentObject instrument, ICalibrationDataObject previousCalibration)
    {
        Debug.Log("seting with previous calibration - count of attached is... " + previousCalibration.baseObject.attachedFileObjects.Count.ToString());
        // Reusing the stored linking ID keeps attachments tied to the same calibration on revisit.
        linkingID = previousCalibration.linkingID;
        calibrationData.revisitingCalibration = true;

        currentCalibrationMode = previousCalibration.GetCalibrationType;

        foreach (var view in equipmentViewsByMode)
        {
            view.Value.gameObject.SetActive(view.Key == currentCalibrationMode);
        }

        // Views are filled before currentlyHeldCalibration is set, so the held object is replaced
        // only after the UI shows it.
        SetEquipmentViewAndGraphCreation(previousCalibration);

        currentlyHeldCalibration = previousCalibration;
        OnConductorChanged(Util.Get(equipmentViewsByMode[currentCalibrationMode].calibrationConductor));
        ContextTarget.GetPanel<AttachPanel>().Set(instrument, previousCalibration);
    }

    void SetEquipmentViewAndGraphCreation(ICalibrationDataObject previousCalibration)
    {
        EquipmentView targetView = equipmentViewsByMode[previousCalibration.GetCalibrationType];

        if (previousCalibration is DigitalSwitchCalibrationDataObject digitalSwitch)
        {
            (targetView as DigitalSwitchView).Set(digitalSwitch);
            graphCreation.Set(digitalSwitch);
        }
        else if (previousCalibration is TransmitterCalibrationDataObject transmitter)
        {
            (targetView as TransmitterView).Set(transmitter);
            graphCreation.Set(transmitter);
        }
        else if (previousCalibration is ControlValveCalibrationDataObject valve)
        {
            (targetView as ControlValveView).Set(valve);
            graphCreation.Set(valve);
        }
    }

    public override void SendAction(ContextOptions.ContextOption option)
    {
        base.SendAction(option);

        if (option == ContextOptions.ContextOption.SaveChanges)
        {
            SaveCalibration();
        }
        else if (option == ContextOptions.ContextOption.DiscardChanges)
        {
            DiscardCalibration();
        }
        else if (option == ContextOptions.ContextOption.BackToViewMode)
        {
            ClosePanel();
        }
        else if (option == ContextOptions.ContextOption.Attach)
        {
            ContextTarget.ShowPanel<AttachPanel>();
        }
        else if (option == ContextOptions.ContextOption.Finalize)
        {
            // A stored signature is used right away; otherwise the signature panel calls OnSign
            // later through ISignable.
            if(conductee != null && conductee.HasSignature)
            {
                OnSign(conductee.signatureData);
            }
            else
            {
                ContextTarget.ShowPanel<SignaturePanel>().SetTarget(this);
            }
        }
    }

    public override void ClosePanel()
    {
        base.ClosePanel();
    }
    void JustQueryConductor()
    {
        if(conductee != null)
        {
            Debug.Log(conductee.fullName + " " + conductee.HasSignature);
        }
        else
        {
            Debug.Log("No conductee");
        }
    }

    /// <summary>
    /// Saves first, then builds the PDF from the saved object, so the report reflects what is
    /// stored.
    /// </summary>
    public void OnSign(byte[] signature)
    {
        var output = CreateOrUpdateCalibration(currentlyHeldCalibration);
      
        Constants.instance.pdfCreator.CreatePDF(output, InspecRealm.instance.GetSelectedInstrument(), signature);
        Constants.onSave();
        ClosePanel();
    }

    void SaveCalibration()
    {
        InstrumentObject selectedInstrument = InspecRealm.instance.GetSelectedInstrument();
        var x = CreateOrUpdateCalibration(currentlyHeldCalibration);
        
        Constants.onUIRefresh();
        ToastPanel.Toast(ToastPanel.ToastType.NewCalibrationAdded);
        Constants.onSave();
        ClosePanel();
    }

    private ICalibrationDataObject CreateOrUpdateCalibration(ICalibrationDataObject calibration)
    {
        Realm realm = InspecRealm.instance.CurrentRealm;
        InstrumentObject selectedInstrument = InspecRealm.instance.GetSelectedInstrument();
        // Mode is taken from the instrument again, not from the held calibration.
        currentCalibrationMode = InstrumentUtil.GetCalibrationType(selectedInstrument);

        // Create or update and attachment handling share one transaction, so a failure before
        // Commit leaves nothing written.
        using (var trans = realm.BeginWrite())
        {
            if (calibration == null)
            {
                // Each new object goes into the list for its mode; the cast matches because the
                // factory for that mode builds that type.
                calibration = calibrationActionMap[currentCalibrationMode]();
                switch (currentCalibrationMode)
                {
                    case CalibrationModesTypes.controlValve:
                        selectedInstrument.performedControlValveCalibrations.Add((ControlValveCalibrationDataObject)calibration);
                        break;

                    case CalibrationModesTypes.digitalSwitch:
                        selectedInstrument.performedDigitalSwitchCalibrations.Add((DigitalSwitchCalibrationDataObject)calibration);
                        break;

                    case CalibrationModesTypes.transmitter:
                        selectedInstrument.performedTransmitterCalibrations.Add((TransmitterCalibrationDataObject)calibration);
                        break;
                }
            }
            else
            {
                // An existing calibration is changed in place from the view for its own type.
                switch (calibration)
                {
                    case ControlValveCalibrationDataObject c:
                        c.ApplyView((ControlValveView)readWrite.GetViewForType<ControlValveCalibrationDataObject>());
                        break;
                    case DigitalSwitchCalibrationDataObject d:
                        d.ApplyView((DigitalSwitchView)readWrite.GetViewForType<DigitalSwitchCalibrationDataObject>());
                        break;
                    case TransmitterCalibrationDataObject t:
                        t.ApplyView((TransmitterView)readWrite.GetViewForType<TransmitterCalibrationDataObject>());
                        break;
                }
            }
            calibration.linkingID = linkingID;
            Util.HandleAttachedFiles(calibration.baseObject, ContextTarget.GetPanel<AttachPanel>(), realm);
            // User, test gear and date defaults are updated only after the commit succeeds.
            trans.Commit();
                   InspecRealm.instance.UpdateLastSelectedUser(calibration.baseObject.calibrationConductedBy);
                    InspecRealm.instance.UpdateUserTestEquipment(calibration.baseObject.testGearData.usedTestGear);
                    var date = calibration.baseObject.date;
                    InspecRealm.instance.UpdateLastSelectedDate(date);
            return calibration;
        }
    }

    /// <summary>
    /// Replaces existing with a copy of the buffer under the same ID via Realm update mode and
    /// swaps it into the list; must run inside a write transaction.
    /// </summary>
    T UpsertCalibration<T>(Realm realm, IList<T> list, T existing, Func<T> getBuffer) where T : RealmObject, ICalibrationDataObject
    {
        T buffer = getBuffer();
        buffer.ID = existing.ID;
        T resultObject = realm.Add(buffer,true);
        int index = list.IndexOf(existing);
        // Index is -1 if existing is not in the list; the object is still upserted but the list is
        // left unchanged.
        if (index >= 0)
        {
            list[index] = resultObject;
        }
        return resultObject;
    }

    /// <summary>
    /// Removes the calibration from its instrument list and deletes it only if that list holds it;
    /// null or unlisted input changes nothing.
    /// </summary>
    private ICalibrationDataObject RemoveCalibrationIfExists(InstrumentObject selectedInstrument, ICalibrationDataObject calibration)
    {
        Realm realm = InspecRealm.instance.CurrentRealm;
        Debug.Log(calibration == null ? "Cali null" : calibration.ID.ToString());

        realm.Write(() =>
        {
            switch (calibration)
            {
                case ControlValveCalibrationDataObject c:
                    if (selectedInstrument.performedControlValveCalibrations.Contains(c))
                    {
                        Debug.Log($"Match found for ControlValveCalibrationDataObject with ID: {calibration.ID}");
                        selectedInstrument.performedControlValveCalibrations.Remove(c);
                        realm.Remove(c);
                    }
                    break;

                case DigitalSwitchCalibrationDataObject d:
                    if (selectedInstrument.performedDigitalSwitchCalibrations.Contains(d))
                    {
                        Debug.Log($"Match found for DigitalSwitchCalibrationDataObject with ID: {calibration.ID}");
                        selectedInstrument.performedDigitalSwitchCalibrations.Remove(d);
                        realm.Remove(d);
                    }
                    break;

                case TransmitterCalibrationDataObject t:
                    if (selectedInstrument.performedTransmitterCalibrations.Contains(t))
                    {
                        Debug.Log($"Match found for TransmitterCalibrationDataObject with ID: {calibration.ID}");
                        selectedInstrument.performedTransmitterCalibrations.Remove(t);
                        realm.Remove(t);
                    }
                    break;
            }
        });

        return calibration;
    }

    public override void SendStringParameter(string target)
    {
        base.SendStringParameter(target);
        // Shows only the mobile button target whose title matches the given string.
        foreach (var item in mobilebuttons)
        {
            item.target.gameObject.SetActive(item.title == target);
        }
    }

    void DiscardCalibration()
    {
        // "Stay" does nothing; only "Exit" closes, and no data is written either way.
        ModalPanel.instance.ShowModal("Do you wish to exit calibration without saving any data?", "Stay", () => { }, "Exit", () => ClosePanel());
    }
}
