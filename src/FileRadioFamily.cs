/*
 * Collects the selected child buttons of a radio family and exposes them as typed lists of
 * clients, sites, plants, instruments or calibration records.
 */
using System.Collections.Generic;
using UnityEngine;

public class FileRadioFamily : PrintStickerRadioFamily
{
    
    /// <summary>
    /// Each property calls this afresh, scanning the current children and keeping selected buttons
    /// in child order. Types other than the three handled add nothing.
    /// </summary>
    private List<T> GetSelectedItems<T>()
    {
        FilesRadioButton[] buttons = GetComponentsInChildren<FilesRadioButton>();
        List<T> items = new List<T>();

        foreach (FilesRadioButton f in buttons)
        {
            if (f.Selected)
            {
                // For strings, each button contributes the member that matches its own familyID. A
                // button with any other familyID adds nothing.
                if (typeof(T) == typeof(string))
                {
                    if (f.familyID == "client")
                    {
                        // The cast through object lets a value of a known type go into a List of
                        // the generic T.
                        items.Add((T) (object) f.client);
                    }
                    else if (f.familyID == "plant")
                    {
                        items.Add((T) (object) f.plant);
                    }
                    else if (f.familyID == "site")
                    {
                        items.Add((T) (object) f.site);
                    }
                }
                else if (typeof(T) == typeof(InstrumentObject))
                {
                    items.Add((T) (object) f.instrument);
                }
                else if (typeof(T) == typeof(ICalibrationDataObject))
                {
                    items.Add((T) (object) f.calibrationData);
                }
            }
        }

        return items;
    }


    public List<string> SelectedClients
    {
        get
        {
            // Null or empty names and the literal "client" entry are dropped; the site and plant
            // lists below filter the same way with their own word.
            return GetSelectedItems<string>().FindAll(s => !string.IsNullOrEmpty(s) && s != "client");
        }
    }

    public List<string> SelectedSites
    {
        get
        {
            return GetSelectedItems<string>().FindAll(s => !string.IsNullOrEmpty(s) && s != "site");
        }
    }

    public List<string> SelectedPlants
    {
        get
        {
            return GetSelectedItems<string>().FindAll(s => !string.IsNullOrEmpty(s) && s != "plant");
        }
    }

    public List<InstrumentObject> SelectedInstruments
    {
        get
        {
            // Instrument and calibration lists are not filtered, so null entries from selected
            // buttons stay in them.
            return GetSelectedItems<InstrumentObject>();
        }
    }
    
    public List<ICalibrationDataObject> SelectedCalibrations
    {
        get
        {
            return GetSelectedItems<ICalibrationDataObject>();
        }
    }
}
