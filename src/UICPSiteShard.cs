
using System.Collections.Generic;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One site row with its list of plant rows; the last plant row spawns a new empty row once it gets
/// a name.
/// </summary>
public class UICPSiteShard : MonoBehaviour
{
	public List<UICPPlantShard> plantShards = new List<UICPPlantShard>();
	public TMP_InputField siteName;
	public GameObject DuplicateSiteWarning;
	[SerializeField]
	public Button deleteButton;
	[SerializeField]
	private UICPPlantShard plantShardPrefab;
	[SerializeField]
	private Transform buildPoint;

	private UICreateClient_Setup _setup;
	[SerializeField]
	private UICreateClient_Setup setup
	{
		get{
			// Cached after the first lookup; the parent setup is assumed not to change while this
			// row exists.
			if (_setup) return _setup;
			_setup = GetComponentInParent<UICreateClient_Setup>();
			return _setup;
		}
	}

	void Start()
	{
		// New sites appear at the top of the list.
		transform.SetAsFirstSibling();
		deleteButton.onClick.AddListener(Delete);
		siteName.onValueChanged.AddListener((e) => OnSiteNameChange(e));
	}
	void OnSiteNameChange(string s)
	{
		// The warning follows the current client name field, so it is only checked again when the
		// site name changes.
		DuplicateSiteWarning.gameObject.SetActive(
			InspecRealm.instance.SiteExists(
				setup.clientNameInput.text, siteName.text
			)
		);
	}
	/// <summary>
	/// Only called when it's a new client.
	/// </summary>
	public void CreateBasePlant()
	{
		var newPlantShard = AddPlantShard();
		newPlantShard.deleteButton.gameObject.SetActive(false);
		newPlantShard.plantName.text = "Plant 1";
	}
	public void RemovePlantShard(UICPPlantShard shard)
	{
		plantShards.Remove(shard);
	}
	void Delete()
	{
		// Destroy is deferred to the end of the frame, so listeners of the interactability event
		// may still see this row.
		Destroy(gameObject);
		UICreateClient_Setup.OnInteractabilityChange.Invoke();
	}
	/// <summary>
	/// Empty trailing row: delete stays disabled until a name is typed, so the spare row cannot be
	/// removed while empty.
	/// </summary>
	public UICPPlantShard AddPlantShard()
	{
		UICPPlantShard newPlantShard = Instantiate(plantShardPrefab, buildPoint);
		newPlantShard.siteShard = this;
		newPlantShard.plantName.onValueChanged.AddListener(
			(a) => OnPlantNameChanged(newPlantShard));
		newPlantShard.deleteButton.interactable = false;
		plantShards.Add(newPlantShard);
		return newPlantShard;
	}
	/// <summary>
	/// Row for an existing plant, so deletion is allowed at once.
	/// </summary>
	public UICPPlantShard AddPlantShard(string plantID)
	{
		UICPPlantShard newPlantShard = Instantiate(plantShardPrefab, buildPoint);
		newPlantShard.siteShard = this;
		newPlantShard.plantName.text = plantID;
		newPlantShard.deleteButton.interactable = true;
		newPlantShard.plantName.onValueChanged.AddListener(
			(a) => OnPlantNameChanged(newPlantShard));
		plantShards.Add(newPlantShard);
		return newPlantShard;
	}
	void OnPlantNameChanged(UICPPlantShard shard)
	{
		if (shard.plantName.text.Length > 0)
		{
			shard.deleteButton.interactable = true;
		}

		// A duplicate name stops here and does not spawn a trailing row.
		var duplicate = InspecRealm.instance.PlantExists(setup.clientNameInput.text, siteName.text, shard.plantName.text);
		shard.ShowAsInvalid(duplicate);
		if(duplicate){
			return;
		}
		// Only the last row, once named, adds one new spare row; newShardCreated prevents adding
		// another on each keystroke.
		if (plantShards.IndexOf(shard) == plantShards.Count - 1 && 
			! string.IsNullOrWhiteSpace(shard.plantName.text) && !shard.newShardCreated) 
		{
			AddPlantShard();
			shard.newShardCreated = true;
		}
	}
}
