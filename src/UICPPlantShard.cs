

using TMPro;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One plant row inside a site row; removing it must also drop it from the site's plantShards list.
/// </summary>
public class UICPPlantShard : MonoBehaviour
{
	[SerializeField]
	GameObject invalidIcon;
	public bool newShardCreated = false;
	public Button deleteButton;
	public TMP_InputField plantName;
	public UICPSiteShard siteShard;

	void Start()
	{
		deleteButton.onClick.AddListener(OnDeleteButtonClicked);
	}
	public void ShowAsInvalid(bool setInvalid){
		invalidIcon.gameObject.SetActive(setInvalid);
	}
	void OnDeleteButtonClicked()
	{
		// Unregister before Destroy so the site's last-row check never counts a destroyed shard.
		siteShard.RemovePlantShard(this);
		Destroy(gameObject);
	}
}
