using System.Collections.Generic;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the two-step flow, client setup then instrument import, and owns the shared next button.
/// </summary>
public class UICreateClient_PageOverview : MonoBehaviour
{
	[SerializeField]
	public UICreateClientPanel panel;
	[SerializeField]
	public TMP_Text prevStepText;
	[SerializeField]
	public Button prevStepButton;
	[SerializeField]
	public TMP_Text nextStepText;
	[SerializeField]
	public Button nextStepButton;
	[SerializeField]
	private Outline outline;


	[SerializeField]
	public UICreateClient_Setup setup;
	public UICreateClient_Instrument instrument;
	[SerializeField]
	List<UICreateClient_Page> pages;

	private int currentPage = 0;

	/// <summary>
	/// Reads through the instrument page's iterator, so it is valid only after an instrument Set
	/// call.
	/// </summary>
	public UICreateClient_Setup.ClientData dataset => instrument.itertator.clientData;

	void Start()
	{
		// Start adds NextPage, but GotoClientSetup clears all listeners, so after that only
		// GotoInstrumentImport remains bound.
		nextStepButton.onClick.AddListener(()=> { NextPage(true); });
	}
	public void Populate(){
		var client = SystemState.boundValues[SystemState.Position.Open];
		setup.Populate(client);
		// false marks edit mode; the step buttons are hidden because editing does not go through
		// the import steps.
		GotoClientSetup(false);
		prevStepButton.gameObject.SetActive(false);
		nextStepButton.gameObject.SetActive(false);
		outline.enabled = false;
		Debug.Log("1 "+SystemState.boundValues[SystemState.Position.Open]);
		Debug.Log("2 "+SystemState.boundValues[SystemState.Position.Plant]);
		Debug.Log("3 "+SystemState.boundValues[SystemState.Position.Site]);
		Debug.Log("4 "+SystemState.boundValues[SystemState.Position.Asset]);


	}
	void NextPage(bool next)
	{
		if (currentPage == 0)
		{
			GotoInstrumentImport();
			currentPage = 1;
		}
	}
	public void ClearClientSetup()
	{
		setup.Clear();
		prevStepButton.gameObject.SetActive(true);
		nextStepButton.gameObject.SetActive(true);
		outline.enabled = true;
	}
	public void GotoClientSetup(bool newClient = true)
	{
		Debug.Log("set new client" + newClient);
		setup.newClient = newClient;
		prevStepText.text = ("Client Definition");
		nextStepText.text = ("Instrument Import");
		pages[0].Show(true);
		pages[1].Show(false);
		// The next button is rebound for each step; clearing first keeps handlers from stacking.
		nextStepButton.onClick.RemoveAllListeners();
		nextStepButton.onClick.AddListener(GotoInstrumentImport);
	}
	public void GotoInstrumentImport()
	{
		prevStepText.text = ("Instrument Import");
		nextStepText.text = ("Complete Import");
		pages[0].Show(false);
		pages[1].Show(true);
		// No handler while importing; ConcludeImport binds ClosePanel when every plant is done.
		nextStepButton.onClick.RemoveAllListeners();
		//Here instrument data also is set
		instrument.Set(setup.CollectClientData());
	}
	public void JumpToSpecificSectionOfInstrumentImport(string client, string plant, string site)
	{
		var target = InspecRealm.instance.GetClientData(SystemState.boundValues[SystemState.Position.Open]);
		
		prevStepText.text = ("Instrument Import");
		nextStepText.text = ("Complete Import");
		pages[0].Show(false);
		pages[1].Show(true);
		nextStepButton.onClick.RemoveAllListeners();
		instrument.Set(client, plant, site);
	}
	public void ConcludeImport()
	{
		nextStepText.text = ("Complete Import");
		nextStepButton.onClick.AddListener(ClosePanel);
		nextStepButton.interactable = true;
		// The logo upload runs on this object, so disabling it before the upload finishes stops
		// the coroutine.
		StartCoroutine( InspecRealm.instance.UploadLogo(dataset));
	}
	
	void ClosePanel()
	{
		// Unbound first so a repeat click after reopening does not close twice.
		nextStepButton.onClick.RemoveListener(ClosePanel);
		panel.ClosePanel();
		ContextTarget.ShowPanel<SearchPanel>();
		ToastPanel.instance.ShowToast(ToastPanel.ToastType.ClientCreated);
	}
}
