using TMPro;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One row in the mini results; clicking it jumps to that instrument.
/// </summary>
public class ContextSearchMiniResultsValue : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private TMP_Text textResultValue;

    [SerializeField]
    private InstrumentObject instrumentObject;

    [SerializeField]
    private ContextSearchMiniResults baseMini;
    public void OnPointerClick(PointerEventData eventData)
    {
        InstrumentSelected();
    }

    private void InstrumentSelected()
    {
        // Set before the lookup so handlers fired during the jump already see a selection.
        SystemState.selectedAssetID = this.instrumentObject.ID; // as we clicked prematurely
        // The instrument is fetched again by tag; if no match is found, instrument is null and the
        // next calls throw.
        var instrument = InspecRealm.instance.CurrentRealm.All<InstrumentObject>().FirstOrDefault(i => i.tagIdentifier == this.instrumentObject.tagIdentifier);
        Constants.instance.systemState.JumpToInstrument  (
            instrument
            );

        Constants.instance.searchPanelListAdapter.ScrollToAsset(instrument.tagIdentifier);

        ContextTarget.GetPanel<SearchPanel>().assetInspectionTag.previousCalibrations.UpdateExistingData(instrument);

        baseMini.OnSelect();
       


        // Set again from the fetched object, whose ID can differ from the row's when tags are
        // shared.
        SystemState.selectedAssetID = instrument.ID; // rectify selected ASSET here
        // Selection events fire only after the view has been reset by OnSelect.
        SystemState.OnInstrumentObjectSelected.Invoke(instrument);
        SystemState.OnInstrumentSelect.Invoke(instrument, true);
        SystemState.JumpToInstrumentObject.Invoke(instrument);
        SystemState.OnDomainUpdated.Invoke(instrument.tagIdentifier, SystemState.Position.Asset);
    }



    public void Set(ContextSearchMiniResults m, InstrumentObject o)
    {
        baseMini = m;
        instrumentObject = o;
        textResultValue.text = $"<b>{o.tagIdentifier}</b>    {o.siteIdentifier} {o.plantIdentifier}";
    }
}
