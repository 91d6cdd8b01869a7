using UnityEngine;
using UnityEngine.EventSystems;
using MongoDB.Bson;
using TMPro;

public class UISiteSelector : MonoBehaviour, IPointerClickHandler
{
    public TMP_Text siteName;
    public UIPlantSelector plantSelectorPrefab;

    [SerializeField] Transform plantSelectorBuildPoint;

    public string identifier;

    public void OnPointerClick(PointerEventData eventData)
    {
        SystemState.OnDomainUpdated.Invoke(identifier, SystemState.Position.Site);
    }

    public void Set(string s)
    {
        identifier = s;
        // The GameObject is renamed to the site so it can be found by name.
        this.gameObject.name = siteName.text = s;

        Util.DestroyChildren(plantSelectorBuildPoint, false);


        // One plant selector per unique plant of site s, each also carrying the site so clicking
        // it binds both.
        foreach (var v in InspecRealm.instance.GetUniqueGroup(InspecRealm.GroupType.plant, s, null, true))
        {
            Instantiate(plantSelectorPrefab, plantSelectorBuildPoint).Set(identifier,v);
        }
    }
}
