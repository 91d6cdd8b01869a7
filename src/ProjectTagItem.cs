using UnityEngine;
using TMPro;
using UnityEngine.UI;
/// <summary>
/// One list row for an instrument: its tag, plant initials and client logo.
/// </summary>
public class ProjectTagItem : MonoBehaviour
{
    [SerializeField] private TMP_Text plantInitials;
    [SerializeField] private TMP_Text tagIdentifier;
    [SerializeField] private Image icon;
    [SerializeField] private Button removeButton;

    /// <summary>
    /// Returns the remove button so the caller can attach its own click handler.
    /// </summary>
    public Button Set(InstrumentObject o)
    {
        tagIdentifier.text = o.tagIdentifier;
        // Shows only the capital letters and digits taken from the plant identifier.
        plantInitials.text = $"{Util.GetCapitalLettersAndNumbers(o.plantIdentifier)}";
        ClientDisplayResource.ClientDisplayInfomation info = ClientEx.GetClientInfomation(o.clientIdentifier);
        icon.sprite = info.companyLogo;
        return removeButton;
    }
}
