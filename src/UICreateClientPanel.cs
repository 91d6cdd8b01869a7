

using UnityEngine;

/// <summary>
/// Panel for creating or editing a client; OnOpen is the create path, Set the edit path.
/// </summary>
public class UICreateClientPanel : UIPanel
{
	[SerializeField]
	UICreateClient_PageOverview overview;

	[SerializeField]
	public OverrideContext modifyClient;

	public override void OnOpen()
	{
		// Must be set before base.OnOpen so anything reacting to the open already sees create
		// mode.
		overview.setup.newClient = true;
		base.OnOpen();
		overview.GotoClientSetup();
		overview.ClearClientSetup();
		Debug.LogError("Via create");
	}

	/// <summary>
	/// Edit path: newClient is false, and Populate reads the client from SystemState's open
	/// position.
	/// </summary>
	public void Set()
	{
		overview.setup.newClient = false;
		overview.Populate();
		overview.setup.OnInteractabilityUpdate();
	}

	public override void SendAction(ContextOptions.ContextOption option)
	{
		if (option == ContextOptions.ContextOption.DiscardChanges)
		{
			ClosePanel();
		}
		if (option == ContextOptions.ContextOption.SaveChanges){
			overview.setup.ShowChangesConfirmation();
		}
		if (option == ContextOptions.ContextOption.Delete)
		{
			ModalPanel.instance.ShowModal($"Are you sure you want to delete the client {overview.setup.clientNameInput.text}?", "Delete",
			() =>
			{
				DeleteClient();
			}
			, "Cancel",
			() =>
			{
			}
			);
		}
	}
	void DeleteClient()
	{
		// Deleting only deactivates the client's instruments; stored records remain.
		InspecRealm.instance.SetIsActiveForClientInstruments(overview.setup.clientNameInput.text, false);
		ClosePanel();
		var search = ContextTarget.ShowPanel<SearchPanel>();
		// Clears the open client so the search panel starts at the top level with no client
		// selected.
		SystemState.OnDomainUpdated.Invoke("", SystemState.Position.Open);
		SystemStateDerived.currentPosition = SystemState.Position.Open;
		
		search.contextSearch.searchPanel.CreateSplash(null,SystemState.Position.Open,true);
		
		search.OnOpen();
	}
}
