/*
 * Enables the next button only while at least one date is picked in the date picker, and passes
 * the picked dates to the file creation subpanel.
 */
using Bitsplash.DatePicker;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class CreateFilesPanelCalenderSelect : MonoBehaviour
{
    [SerializeField] private CreateFilesSubpanel createFilesPanel;
    public DatePickerSettings date;
    [SerializeField] private Button nextButton;

    [SerializeField] private DateTime startDate, gotoDate;


    private bool dateSelected {
        get {
            return date.Content.Selection.Count > 0;
        }
    }

    private void OnEnable()
    {
        // Subscribed only while enabled and removed in OnDisable, so re-enabling does not stack
        // handlers; the button state is synced at once.
        date.Content.OnSelectionChanged.AddListener(DateSelected);
        nextButton.interactable = dateSelected;
    }
    private void OnDisable()
    {
        date.Content.OnSelectionChanged.RemoveListener(DateSelected);
    }
    private void DateSelected()
    {
        nextButton.interactable = dateSelected;
        if (dateSelected) {
            List<DateTime> dt = new List<DateTime>();
            for ( int i=0; i < date.Content.Selection.Count; ++i) {
                dt.Add(date.Content.Selection.GetItem(i));
            }
            // An emptied selection leaves the previously passed list in place.
            createFilesPanel.selectedDates = dt;
        }
    }
}
