/*
 * Holds a TMP_Dropdown that Reset fills from the same GameObject in the editor. SetDropdown
 * refetches it, clears its options and adds InstrumentUtil's options for a menu type.
 */
using TMPro;
using UnityEngine;



public class xSetDropdown : MonoBehaviour
{
    [SerializeField] TMP_Dropdown dropdown;
     
    private void Reset()
    {
        dropdown = GetComponent<TMP_Dropdown>();
    }

    void SetDropdown(PrebuiltMenuData.MenuType m)
    {
        // Overwrites the serialized reference with this GameObject's component before every option
        // is cleared.
        dropdown = GetComponent<TMP_Dropdown>();
        dropdown.ClearOptions();

        dropdown.AddOptions(InstrumentUtil.PrebuiltDropdownOptions(m));
    }
}
