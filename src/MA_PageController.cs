/*
 * Keeps one page visible per menu button. ClickEvent marks the clicked button and its page as
 * selected and every other pair as deselected. SerializedMonoBehaviour lets Odin serialize the
 * button-to-page dictionary.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

public class MA_PageController : SerializedMonoBehaviour
{
    public Dictionary<MA_MenuButton, MA_Page> pageByButton;

    private void GatherDictionaryItems()
    {
        pageByButton.Clear();
        MA_MenuButton[] buttons = GetComponentsInChildren<MA_MenuButton>();
        MA_Page[] pages = GetComponentsInChildren<MA_Page>();
        // Pairs buttons and pages by hierarchy order, so the i-th button maps to the i-th page.
        for (int i = 0; i < buttons.Length; i++) pageByButton[buttons[i]] = pages[i];
    }

    internal void ClickEvent(MA_MenuButton mA_MenuButton)
    {
        // Clicking the button that is already selected replays nothing.
        if (mA_MenuButton.currentlySelected) return;

        foreach (var keyValuePair in pageByButton)
        {
            var match = mA_MenuButton == keyValuePair.Key;
            keyValuePair.Key.Set(match);
            keyValuePair.Value.Set(match);
        }
    }
}
