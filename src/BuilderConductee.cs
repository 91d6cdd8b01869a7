using TMPro;
using UnityEngine;

/// <summary>
/// The white prefab above the table with conducteed and date
/// </summary>
public class BuilderConductee : MonoBehaviour
{
    public TMP_Dropdown conducteeDropdown;
    public TMP_InputField timeSet;

    /// <summary>
    /// Defaults to the time of creation until the three-argument Set gives a date.
    /// </summary>
    private System.DateTimeOffset prebuiltDate = System.DateTimeOffset.Now;
    private string prebuiltConductee = "";
    /// <summary>
    /// Uses the date and conductee remembered from the last three-argument Set, and shows each box
    /// only when the sheet asks for it.
    /// </summary>
    public void Set(CheckSheetSigningUser u)
    {
        Util.Set(conducteeDropdown, Util.SetToStringList(InspecRealm.instance.GetUsersBelongingToUserGroup()), prebuiltConductee);
        timeSet.text = prebuiltDate.Date.ToShortDateString();

        conducteeDropdown.gameObject.SetActive(u.showSigningUserBox);
        timeSet.gameObject.SetActive(u.showDate);
    }

    /// <summary>
    /// Blank conductee and today's date; the visibility of the boxes stays as it was.
    /// </summary>
    public void Set()
    {
        Util.Set(conducteeDropdown, Util.SetToStringList(InspecRealm.instance.GetUsersBelongingToUserGroup()), "");
        timeSet.text = System.DateTime.Now.ToShortDateString();
    }

    public void Set(UserObject u, System.DateTimeOffset n)
    {
        // With a null user the dropdown is left as it is, and the remembered conductee keeps its
        // old value.
        if (u != null)
        {
            Util.Set(conducteeDropdown, Util.SetToStringList(InspecRealm.instance.GetUsersBelongingToUserGroup()), u.fullName);
            prebuiltConductee = u.fullName;
        }
        timeSet.text = Util.ToLocalDate(n, false);
        prebuiltDate = n;

        // Both boxes are always shown here, whatever the sheet settings say.
        conducteeDropdown.gameObject.SetActive(true);
        timeSet.gameObject.SetActive(true);
    }
}
