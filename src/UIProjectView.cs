using System.Collections.Generic;
using UnityEngine;
using MongoDB.Bson;
using TMPro;
using UnityEngine.UI;
using Realms;
using System.Linq;

public class UIProjectView : MonoBehaviour
{
    [SerializeField] TMP_Text projectTitle;
    [SerializeField] TMP_Text tagsCount;

    [SerializeField] UIProjectItem item;

    [SerializeField] Transform buildPoint;

    [SerializeField] Button editButton;
    [SerializeField] Button executeButton;

    ObjectId targetId;

    void Start()
    {
        editButton.onClick.AddListener(Edit);
        executeButton.onClick.AddListener(Execute);
    }

    void Edit()
    {
        ProjectObject m = InspecRealm.instance.CurrentRealm.Find<ProjectObject>(targetId);

        if(m != null)
        {
            BuildProjectSubpanel.editProject.Invoke(m.ID);
        }
        else
        {
            Debug.LogError("Could not find target");
        }
    }

    /// <summary>
    /// Rebuilds the view from scratch; the tag count covers every included ID, even ones missing
    /// from the Realm.
    /// </summary>
    public void Set(ProjectObject o)
    {
        targetId = o.ID;
        projectTitle.text = o.projectName;
        tagsCount.text = o.includedInstruments.Count.ToString() + " Tags";

        Util.DestroyChildren(buildPoint, false);

        // Retrieve the Realm instance
        Realm realm = InspecRealm.instance.CurrentRealm;

        // Collect all InstrumentObjects that match the included ObjectIds in the ProjectObject
        List<InstrumentObject> instruments = new List<InstrumentObject>();

        // Missing instruments are skipped with a warning, so the columns may show fewer tags than
        // the count.
        foreach (ObjectId instrumentId in o.includedInstruments)
        {
            var instrument = realm.Find<InstrumentObject>(instrumentId);
            if (instrument != null)
            {
                instruments.Add(instrument);
            }
            else
            {
                Debug.LogWarning($"Instrument with ID {instrumentId} not found in Realm.");
            }
        }

        // Generate UI elements for each client
        var clientGroups = instruments.GroupBy(i => i.clientIdentifier);
        // Count enumerates the grouping once and the loop below enumerates it again; both see the
        // same list.
        int count = clientGroups.Count();
        // With no instruments count is 0 and this becomes infinity, but the loop then creates
        // nothing. With 4 clients each column spans 0.25.
        float widthPerItem = 1f / count; // Calculate width as a fraction of the container's width
        float currentMinX = 0f;

        foreach (var clientGroup in clientGroups)
        {
            string clientIdentifier = clientGroup.Key;
            List<InstrumentObject> instrumentsInClient = clientGroup.ToList();

            UIProjectItem uiProjectItem = Instantiate(item, buildPoint);
            uiProjectItem.Set(clientIdentifier, instrumentsInClient);
   
            // Ensure the UI element's RectTransform is set up correctly
            RectTransform rectTransform = uiProjectItem.GetComponent<RectTransform>();
            if (rectTransform != null)
            {
                // Set anchors to divide the full width
                rectTransform.anchorMin = new Vector2(currentMinX, 0f);
                // Anchors tile left to right: 3 clients give 0 to 0.333, 0.333 to 0.667, 0.667 to
                // 1.
                currentMinX += widthPerItem;
                rectTransform.anchorMax = new Vector2(currentMinX, 1f);

                // Adjust offsets to remove extra padding
                rectTransform.offsetMin = Vector2.zero; // No left/bottom padding
                rectTransform.offsetMax = Vector2.zero; // No right/top padding
            }
            else
            {
                Debug.LogWarning("Project item instance does not have a RectTransform component.");
            }
        }
    }


    void Check()
    {
        RectTransform rect = buildPoint.GetComponent<RectTransform>();

        Debug.Log("width is " + rect.rect.width);
    }

    public void Execute()
    {
        ProjectObject m = InspecRealm.instance.CurrentRealm.Find<ProjectObject>(targetId);

        if (m == null)
        {
            Debug.LogError("Could not find target");
            return;
        }

        BuildProjectSubpanel.actionProject.Invoke(m.ID);
    }
    
}
