using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SearchPanelDetailView : MonoBehaviour
{
    [SerializeField] private Image clientIcon;
    [SerializeField] private TMP_Text clientTitle;
    [SerializeField] private TMP_Text plantCount;
    [SerializeField] private TMP_Text siteCount;
    [SerializeField] private TMP_Text assetCount;

    /// <summary>
    /// The detail view is hidden on mobile builds.
    /// </summary>
    internal void Set(bool mobileBuild)
    {
        this.gameObject.SetActive(!mobileBuild);
    }
}
