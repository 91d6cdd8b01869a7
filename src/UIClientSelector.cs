

using TMPro;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Client tile; Set binds it to one client name, or SetAsCreateNewClientButton turns it into the
/// entry point for a new client.
/// </summary>
public class UIClientSelector : MonoBehaviour
{
	[SerializeField]
	TMP_Text title, lowerTitle;
	[SerializeField]
	Image icon;
	[SerializeField]
	Button button;

	public string identifier;
	public void Set(string client)
	{
		// The object name mirrors the identifier so tiles can be found by client name in the
		// hierarchy.
		identifier = gameObject.name = client;

		var info = ClientEx.GetClientInfomation(client);

		if( info.hasLogo)
		{
			icon.color = Color.white;
			icon.sprite = info.companyLogo;
			title.text = "";
		}
		else
		{
			icon.sprite = null;
			icon.color = info.companyPrimary;
			title.color = info.companyColorSecondary;
			title.text = client;
		}

		lowerTitle.text = client;
		// Listeners are added on every Set call and cleared only in OnDisable, so calling Set
		// twice on an enabled tile fires the domain update twice.
		button.onClick.AddListener(()=>{
			SystemState.OnDomainUpdated.Invoke(identifier, SystemState.Position.Open);
		});
	}
	public void SetAsCreateNewClientButton(){
		button.onClick.AddListener(()=>{ ContextTarget.ShowPanel(typeof(UICreateClientPanel)); });
	}
	void OnDisable(){
		button.onClick.RemoveAllListeners();
	}
}
