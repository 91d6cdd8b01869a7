using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plant view panel holding the tag search, the action menu and the new-tag button.
/// </summary>
public class PlantPanel : UIPanel
{

    [SerializeField]
    TMP_Dropdown plantIdentifiers;
    public static Action ViewDeselected;


    [SerializeField]
    CanvasGroup searchPanel;
    [SerializeField]
    UITagSearchOvertitle overTitle;

    [SerializeField]
    TMP_InputField searchField;
    [SerializeField]
    UIActionMenu actionMenu;
    [SerializeField]
    UIAssetSelector instrumentSelectable;

    [SerializeField]
    Transform instrumentSelectableBuildPoint;

    public enum ActionMenuState { hideCompletly, showSelf, showCal, showModify }

    [SerializeField]
    SearchPanel splashPanel;

    [SerializeField]
    Button addNewTag; 


    /// <summary>
    /// Shows the panel first so the action menu state is applied while visible.
    /// </summary>
    public void HighlightSelect(ActionMenuState a)
    {
        Show(true);
        actionMenu.FastSet(a);
    }
    /// <summary>
    /// Only changes interactability; the search panel stays visible either way.
    /// </summary>
    public void EnableInteratabilityOfSearchMenu(bool interactable)
    {
        searchPanel.interactable = interactable;
    }





}
