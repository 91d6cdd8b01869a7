using System;
using System.Collections.Generic;

/// <summary>
/// Holds the dates picked in the calendar step.
/// </summary>
public class CreateFilesSubpanel : SubPanel
{
    public List<DateTime> selectedDates;
}
