using System.Collections; using System.Threading;
 using System.Collections.Generic;
using System.Linq;

using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dropdown of quick matches that follows the position and width of target every frame.
/// </summary>
public class ContextSearchMiniResults : MonoBehaviour
{
    public ContextSearch contextSearch;
    [SerializeField]
    private CanvasGroup canvasGroup;

    [SerializeField]
    private ContextSearchMiniResultsValue miniResult;

    [SerializeField]
    private Transform buildPoint;

    public RectTransform target;

    public RectTransform self;
    public RectTransform scrollViewBody;

    [SerializeField]
    private TMP_Text resultsCount;

    [SerializeField]
    private VerticalLayoutGroup layoutGroup;
    List<ContextSearchMiniResultsValue> activeResults = new List<ContextSearchMiniResultsValue>();

    private void Start()
    {
        this.BuildResults(null);
    }

    public void OnSelect()
    {
        contextSearch.RefreshView();
    }

    /// <summary>
    /// A null list hides the panel, while an empty list shows it with "0 Results".
    /// </summary>
    public void BuildResults(List<InstrumentObject> instruments)
    {
        ClearOldResults();

        if (instruments == null)
        {
            Util.EnableCanvasGroup(canvasGroup, false);
            return;
        }

        Util.EnableCanvasGroup(canvasGroup, true);

        foreach (InstrumentObject instrument in instruments)
        {
            ContextSearchMiniResultsValue go = Instantiate(miniResult, buildPoint);
            go.Set(this, instrument);
            activeResults.Add(go);
        }

        // Height is capped at ten rows of 40 plus spacing and 10 padding, e.g. spacing 4 with 25
        // matches gives 10 + 10 × 44 = 450.
        scrollViewBody.sizeDelta = new Vector2(scrollViewBody.sizeDelta.x, 10 + Mathf.Min(instruments.Count, 10) * (layoutGroup.spacing + 40));

        resultsCount.text = instruments.Count.ToString() + " Results";
    }

    private void ClearOldResults()
    {
        foreach (var item in activeResults)
        {
            if (item != null)
            {
                Destroy(item.gameObject);
            }
        }
        activeResults.Clear();
    }

    /// <summary>
    /// Runs after layout each frame, so the panel follows the target's x position and width.
    /// </summary>
    private void LateUpdate()
    {
        Vector2 updatedPostion = self.anchoredPosition;
        updatedPostion.x = target.anchoredPosition.x;
        self.anchoredPosition = updatedPostion;
        float width = target.rect.width;
        self.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
    }
}
