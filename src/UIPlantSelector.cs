using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
public class UIPlantSelector : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] TMP_Text plantIdentifier;

    [SerializeField] TMP_Text nameLabel;

    public string siteIdentifier;
    public string identifier;

    /// <summary>
    /// Leaves siteIdentifier and nameLabel untouched, so a click keeps whatever site was set
    /// before.
    /// </summary>
    public void Set(string plant)
    {
        identifier = plant;

        plantIdentifier.text = Util.GetCapitalLettersAndNumbers(plant);
    }

    public void Set(string site, string plant)
    {
        siteIdentifier = site;
        identifier = plant;

        plantIdentifier.text = Util.GetCapitalLettersAndNumbers(plant);
        nameLabel.text = plant;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // An empty site leaves the bound site unchanged; a null site would throw here.
        if (siteIdentifier.Length > 0)
        {
            SystemState.boundValues[SystemState.Position.Site] = siteIdentifier;
        }

        SystemState.boundValues[SystemState.Position.Plant] = identifier;
        // The plant is bound before the event fires so listeners read the new value.
        SystemState.OnDomainUpdated.Invoke(identifier, SystemState.Position.Plant);
    }
}
