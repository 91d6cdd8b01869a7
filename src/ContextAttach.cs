using TMPro;
using UnityEngine;

/// <summary>
/// Context button showing a badge with how many items are attached.
/// </summary>
public class ContextAttach : ContextButton
{
    [SerializeField]
    GameObject attachedItemsBase;

    [SerializeField]
    TMP_Text numberOfAttachedItems;

    /// <summary>
    /// The badge is hidden when the count is zero or negative, but the text is still set.
    /// </summary>
    public override void TakeParameter(int parameter)
    {
        attachedItemsBase.SetActive(parameter > 0);
        numberOfAttachedItems.text = parameter.ToString();
    }

}
