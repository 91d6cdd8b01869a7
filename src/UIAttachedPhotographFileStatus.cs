using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// Shows a photo's sync state with a label and icon looked up by status.
/// </summary>
public class UIAttachedPhotographFileStatus: SerializedMonoBehaviour
{

    [SerializeField] TMP_Text copy;
    [SerializeField] Image icon;

    public enum StatusType
    {
        uploading,
        inCloud,
        downloading,
        noInternetToDownload,
        noInternetToUpload,
        foundLocaly
    }

    [System.Serializable]
    public class StatusDetail
    {
        public string copy;
        public Sprite icon;
    }

    /// <summary>
    /// Edited through the Odin serializer; every StatusType passed to Set needs an entry, otherwise
    /// the lookup throws KeyNotFoundException.
    /// </summary>
    public Dictionary<StatusType, StatusDetail> detailyByType = new Dictionary<StatusType, StatusDetail>();

    public void Set(StatusType s)
    {
        var detail = detailyByType[s];
        copy.text = detail.copy;
        icon.sprite = detail.icon;
    }

}
