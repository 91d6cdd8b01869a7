

using UnityEngine;

/// <summary>
/// Base for one step page; Show toggles its canvas group.
/// </summary>
public class UICreateClient_Page : MonoBehaviour
{
	[SerializeField]
	private CanvasGroup canvasGroup;
	[SerializeField]
	public UICreateClient_PageOverview overview;
	[SerializeField]
	private string pageTitle;

	public void Show(bool show)
	{
		Util.EnableCanvasGroup(canvasGroup, show);
	}
}
