using SFB;
using TMPro;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Instrument page: walks every site and plant of the client, attaching a spreadsheet or adding a
/// placeholder for each.
/// </summary>
public class UICreateClient_Instrument : UICreateClient_Page
{
	public Button attachDocumentButton;
	public Button nextTarget;
	public TMP_Text currentTargetText;
	public TMP_Text importedFilePath;
	public TMP_Text importNumber;
	public UIClientImportPreview preview;
	[SerializeField]
	private CanvasGroup noDocAttachedToPlant;

	public UICreateClient_Setup.ClientDataIterator itertator
	{
		get => preview.iterator;
		set => preview.iterator = value;
	}

	public void Set(UICreateClient_Setup.ClientData data)
	{
		// NextPlant advances first, so the iterator is expected to start before the first plant.
		itertator = new UICreateClient_Setup.ClientDataIterator(data);
		NextPlant();
		attachDocumentButton.interactable = nextTarget.interactable = true;
		overview.nextStepButton.interactable = false;
	}
	/// <summary>
	/// Jumps to one site and plant of an existing client, taken from the stored data rather than
	/// the setup form.
	/// </summary>
	public void Set(string client, string plant, string site){
		Debug.LogError("Setting here");
		var data = InspecRealm.instance.GetClientData(client);
		itertator = new UICreateClient_Setup.ClientDataIterator(data, site, plant);
		SetInitialTarget();
	}
	void SetInitialTarget(){
		var coord = preview.iterator.GetCurrentSiteAndPlant();
		if (coord != null)
		{
			currentTargetText.text = ($"<b>{coord.Item2}</b>\n{coord.Item1}");
			attachDocumentButton.interactable = nextTarget.interactable = true;
			Util.EnableCanvasGroup(noDocAttachedToPlant, true);
		}
		else
		{
			currentTargetText.text = ("No starting plant or site found.");
			attachDocumentButton.interactable = nextTarget.interactable = false;
		}
	}

	void Start()
	{
		attachDocumentButton.onClick.AddListener(OnAttachDocumentClicked);
		nextTarget.onClick.AddListener(SetNextTarget);
	}

	void OnAttachDocumentClicked()
	{
		// Get a path input from the user. Filter allows only csv and excel spreadsheets.
		var extensions = new[]{
			new ExtensionFilter("Spreadsheet Files", "csv", "xlsx"),
		};
		string[] path = StandaloneFileBrowser.OpenFilePanel("Select Document", "", extensions, false);

		if(path.Length > 0)
		{
			
			preview.SetDocument(path[0]);
			
			if (preview.fileLoaded)
			{
				importedFilePath.text = path[0];
				// The preview shows only the first 20 rows; the count is the total number of
				// active rows.
				importNumber.text = $"<b>[ Showing first 20 of {preview.numberOfActiveElements} rows ] </b> ";
				Util.EnableCanvasGroup(noDocAttachedToPlant, false);
			}
		}
	}

	/// <summary>
	/// Advancing with no file still records a placeholder instrument, so every plant gets at least
	/// one instrument.
	/// </summary>
	public void SetNextTarget()
	{
		if (preview.fileLoaded)
		{
			// The snapshot is committed in a coroutine that may still run after the view has moved
			// to the next plant.
			StartCoroutine(preview.UseCurrentSnapshot());
		}
		else
		{
			InstrumentObject instrument = new InstrumentObject();
			instrument.clientIdentifier = itertator.clientData.ClientName;

			var siteplant = itertator.GetCurrentSiteAndPlant();
			instrument.siteIdentifier = siteplant.Item1;
			instrument.plantIdentifier = siteplant.Item2;
			instrument.tagIdentifier = "placeholder";

			InspecRealm.instance.AddInstrumentToRealm(instrument);
		}
		// Reset before NextPlant so the next plant does not reuse the previous file.
		preview.fileLoaded = false;
		importNumber.text = importedFilePath.text = "";
		NextPlant();
	}

	void NextPlant()
	{
		var coord = itertator.NextSiteAndPlant();

		Util.EnableCanvasGroup(noDocAttachedToPlant, true);
		preview.Cull();
		rect.verticalNormalizedPosition = 1f;
		// Done is checked after advancing; when it is done, the returned coordinate is not shown.
		if (coord != null && !itertator.IsDone())
		{
			currentTargetText.text = ($"<b>{coord.Item2}</b>\n{coord.Item1}");
		}
		else
		{
			currentTargetText.text = ("Plant import complete.");
			attachDocumentButton.interactable = nextTarget.interactable = false;
			overview.ConcludeImport();
		}
	}
	[SerializeField]
	private ScrollRect rect;
}
