using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using TMPro;

public class UIProjectItem : MonoBehaviour
{
    [SerializeField] UIProjectClientElement clientElement;

    [SerializeField] Transform buildPoint;

    [SerializeField] Image icon;

    [SerializeField] TMP_Text title;

    public void Set(string clientIdentifier, List<InstrumentObject> instruments)
    {
        title.text = clientIdentifier;

        // Keeps the title object while clearing earlier rows, because it lives under the same
        // build point.
        Util.DestroyChildrenExcept(buildPoint.gameObject, title.gameObject,false);

        // Groups by plantIdentifier, one element per plant in this client, in first-seen order.
        foreach (var siteGroup in instruments.GroupBy(i => i.plantIdentifier))
        {
            string siteIdentifier = siteGroup.Key;
            List<InstrumentObject> instrumentsInSite = siteGroup.ToList();

            Instantiate(clientElement, buildPoint)
                .Set(siteIdentifier, instrumentsInSite);
        }

    }
}
