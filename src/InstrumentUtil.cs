using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using TMPro;
using System;

public static class InstrumentUtil
{
    /// <summary>
    /// Returns the client's gear set, creating and persisting an empty one on first use, so callers
    /// get null only when the realm is missing.
    /// </summary>
    public static ClientTestGearSetObject LoadTestGearListObject(string clientIdentifier = null)
    {
        if (clientIdentifier == null)
        {
            clientIdentifier = Constants.clientIdentifier;
        }

        Debug.Log($"Loading client identifier >| {clientIdentifier}");
        var s = InspecRealm.instance.CurrentRealm;
        if (s == null)
        {
            Debug.LogError("Realm null");
            return null;
        }

        var gearSetObject = s.All<ClientTestGearSetObject>().Where(t => t.clientIdentifier == clientIdentifier).FirstOrDefault();
        if (gearSetObject != null)
        {
            return gearSetObject;
        }
        Debug.Log($"Creating new test gear set object...");
        var newTestGearObject = new ClientTestGearSetObject(clientIdentifier);
        using (var trans = s.BeginWrite())
        {
            // The true flag adds in update mode, so an existing object with the same primary key
            // is overwritten rather than throwing.
            s.Add(newTestGearObject, true);
            trans.Commit();
        }
        return newTestGearObject;
    }
    public static void DeleteEquipmentObjects(string clientIdentifier = null)
    {
        if (clientIdentifier == null)
        {
            clientIdentifier = Constants.clientIdentifier;
        }

        var s = InspecRealm.instance.CurrentRealm;
        if (s == null)
        {
            Debug.LogError("Realm null");
            return;
        }

        // Deleting these means the next LoadEquipmentObject call recreates a default set for the
        // client.
        var allEquipmentObjects = s.All<EquipmentCodeObjects>().Where(t => t.clientIdentifier == clientIdentifier);

        if (allEquipmentObjects.Any())
        {
            using (var trans = s.BeginWrite())
            {
                foreach (var obj in allEquipmentObjects.ToList()) // ToList to avoid modifying collection while iterating
                {
                    s.Remove(obj);
                }
                trans.Commit();
            }
            Debug.Log($"Deleted all equipment objects for client: {clientIdentifier}");
        }
        else
        {
            Debug.Log($"No equipment objects found to delete for client: {clientIdentifier}");
        }
    }
    /// <summary>
    /// Get-or-create, like LoadTestGearListObject: a missing code set is replaced by a newly
    /// persisted default for that client.
    /// </summary>
    public static EquipmentCodeObjects LoadEquipmentObject(string clientIdentifier = null)
    {
        if (clientIdentifier == null)
        {
            clientIdentifier = Constants.clientIdentifier;
        }

        var s = InspecRealm.instance.CurrentRealm;
        if (s == null)
        {
            Debug.LogError("Realm null");
            return null;
        }

        var equipmentObject = s.All<EquipmentCodeObjects>().Where(t => t.clientIdentifier == clientIdentifier).FirstOrDefault();
        if (equipmentObject != null)
        {
            return equipmentObject;
        }

        Debug.Log($"No client equipment code set {clientIdentifier} creating default set.");
        var newEquipmentCodeObject = new EquipmentCodeObjects(clientIdentifier);
        using (var trans = s.BeginWrite())
        {
            s.Add(newEquipmentCodeObject, true);
            trans.Commit();
        }
        return newEquipmentCodeObject;
    }

    internal static CalibrationModesTypes GetCalibrationType(this InstrumentObject i)
    {
        return FuzzyGetInstrumentCalibrationType(i.equipmentCode);
    }

    internal static string HumanReadable(this CalibrationModesTypes c)
    {
        if (c == CalibrationModesTypes.controlValve)
        {
            return "Control Valve";
        }
        if (c == CalibrationModesTypes.digitalSwitch)
        {
            return "Digital Switch";
        }
        if (c == CalibrationModesTypes.transmitter)
        {
            return "Transmitter";
        }
        return "Unknown";
    }

    internal static string HumanReadableCalibrationType(this InstrumentObject i)
    {
        return i.GetCalibrationType().HumanReadable();
    }

    /// <summary>
    /// A description needs at least two characters to be used; a single character falls back to the
    /// calibration type name.
    /// </summary>
    internal static string HumanReadableDescriptive(this InstrumentObject i)
    {
        if(i.tagDescription != null && i.tagDescription.Count() > 1)
        {
            return i.tagDescription; 
        } 
        return i.HumanReadableCalibrationType();

    }

    internal static string HumanReadableFullDescription(this InstrumentObject i)
    {
        return GetInstrumentFullDescription(i.equipmentCode);
    }

    public static List<string> CalibrationTypes()
    {
        return new List<string>()
        {
            "Control Valve",
            "Digital Switch",
            "Transmitter"
        };
    }


    /// <summary>
    /// AddMonths clamps to month end, so Jan 31 plus 1 gives Feb 28 or 29; the output format
    /// follows the current culture.
    /// </summary>
    public static string NextCalibrationDue(DateTime currentDate, int performedEveryXMonthes)
    {
        return currentDate.AddMonths(performedEveryXMonthes).ToShortDateString();
    }

    /// <summary>
    /// Each call runs a realm lookup and may write a default code set if none exists.
    /// </summary>
    internal static CalibrationModesTypes FuzzyGetInstrumentCalibrationType(string equipmentCodeOrEquipmentDescription)
    {
        var theObject = LoadEquipmentObject();

        return theObject.GetCalibrationModeType(equipmentCodeOrEquipmentDescription);
    }

    internal static KeyValuePair<string, Tuple<string, int>> FuzzyGetInstrument(string equipmentCodeOrEquipmentDescription)
    {
        var theObject = LoadEquipmentObject();

        return theObject.FuzzyGetInstrument(equipmentCodeOrEquipmentDescription);
    }

    /// <summary>
    /// A null code is treated as "TT"; codes longer than two characters are taken as already
    /// descriptive and returned unchanged.
    /// </summary>
    internal static string GetInstrumentFullDescription(string equipmentCode)
    {
        if (equipmentCode == null)
        {
            equipmentCode = "TT";
        }
        if (equipmentCode.Length > 2)
        {
            //equipment code already has a description, just return that
            return equipmentCode;
        }
        PrebuiltMenuData data = Resources.Load<PrebuiltMenuData>("PrebuiltMenuData");
        return data.GetFulInstrumentDescriptionByTypeCode(equipmentCode);
    }

    internal static string GetInstrumentCalibrationTypeFromTag(string tag)
    {
        // Takes the leading run of letters, so "PT-101" gives "PT"; a tag starting with a digit or
        // symbol gives an empty string.
        Regex regex = new Regex(@"^([a-zA-Z]+)");
        Match match = regex.Match(tag);

        if (!match.Success)
        {
            Debug.LogError($"Failed to extract equipment type from tag: {tag}");
            return "";
        }

        string equipmentType = match.Groups[1].Value;


        Debug.Log(equipmentType);



        return equipmentType;
    }

    internal static string GetEquipmentCode(string typeSet)
    {
        // Alias so both names resolve to the same menu entry.
        if (typeSet.Equals("Vibration Sensor"))
        {
            typeSet = "Vibration Transmitter";
        }
        PrebuiltMenuData data = Resources.Load<PrebuiltMenuData>("PrebuiltMenuData");
        // Item1 is the type code and Item2 the calibration point count for the instrument type.
        if (data.typeCodeAndCalibrationByInstrumentType.ContainsKey(typeSet))
        {
            return data.typeCodeAndCalibrationByInstrumentType[typeSet].Item1;
        }
        Debug.LogWarning($"{typeSet} was not found");
        return "";
    }

    /// <summary>
    /// Expects "low-high separator unit", e.g. "0-100 mm degC" gives (0,100) and "°C"; the unit is
    /// read from the third space-separated part. Empty input defaults to °C, while input without a
    /// dash gives (0,0).
    /// </summary>
    public static Tuple<Vector2, string> ParseRange(string inputValue)
    {
        // Handle empty input
        if (inputValue.Length == 0)
        {
            return new Tuple<Vector2, string>(Vector2.zero, "°C");
        }

        string[] parts = inputValue.Split(' ');
        string[] vectorComponents = parts[0].Split('-');

        float x = 0, y = 0;
        if (vectorComponents.Length > 1)
        {
            // Failed parses leave the value at 0, and a negative low bound splits on its own minus
            // sign.
            float.TryParse(vectorComponents[0], out x);
            float.TryParse(vectorComponents[1], out y);
        }

        Vector2 vector = new Vector2(x, y);

        // Handle different unit formats
        if (parts.Length >= 3)
        {
            string unit = parts[2];
            if (unit == "degC")
            {
                unit = "°C";
            }
            return new Tuple<Vector2, string>(vector, unit);
        }
        else
        {
            return new Tuple<Vector2, string>(vector, "");
        }
    }
    /// <summary>
    /// Needs spaces around the dash: "0 - 300 PSIG" gives (0,300) and "PSIG". Negative numbers are
    /// not matched, and float.Parse follows the current culture's decimal separator.
    /// </summary>
    public static Tuple<Vector2, string> ParseRangeRegex(string input)
    {
        // Check for ranges like "0 - 300 PSIG" or "100 - 200 PSIG"
        var rangeMatch = Regex.Match(input, @"(\d+(\.\d+)?) - (\d+(\.\d+)?) ([^0-9\-]+)");
        if (rangeMatch.Success)
        {
            float x = float.Parse(rangeMatch.Groups[1].Value);
            float y = float.Parse(rangeMatch.Groups[3].Value);
            string unit = rangeMatch.Groups[5].Value.Trim();
            return new Tuple<Vector2, string>(new Vector2(x, y), unit);
        }
        else
        {
            // If it's not a number range, check if it includes non-numeric characters
            var nonNumericMatch = Regex.Match(input, @"([^0-9\-]+)$");
            if (nonNumericMatch.Success)
            {
                // It includes non-numeric characters (e.g., "°C")
                return new Tuple<Vector2, string>(Vector2.zero, nonNumericMatch.Groups[1].Value.Trim());
            }
        }
        // Default case, including for empty input, or input that doesn't match either pattern
        return new Tuple<Vector2, string>(Vector2.zero, "");
    }
    public static bool QueryIfValidEquipmentCode(string equipmentCode)
    {
        PrebuiltMenuData data = Resources.Load<PrebuiltMenuData>("PrebuiltMenuData");

        bool exists = data.TypeViaEqupiment.AllPossibleCombinations.Contains(equipmentCode);
        return exists;
    }

    /// <summary>
    /// Unknown types default to four calibration points.
    /// </summary>
    internal static int GetCalibrationPoints(string typeSet)
    {
        PrebuiltMenuData data = Resources.Load<PrebuiltMenuData>("PrebuiltMenuData");
        var v = data.typeCodeAndCalibrationByInstrumentType;
        if (v.ContainsKey(typeSet))
        {
            return (v[typeSet].Item2);
        }
        return 4;
    }

    /// <summary>
    /// The index is into the dictionary values in enumeration order, matching the order of the
    /// setType dropdown keys; an out-of-range index throws.
    /// </summary>
    public static Tuple<string, int> PrebuiltDropdownTypeCodeAndCalibration(int index)
    {
        PrebuiltMenuData data = Resources.Load<PrebuiltMenuData>("PrebuiltMenuData");

        return data.typeCodeAndCalibrationByInstrumentType.Values.ToList()[index];
    }

    public static List<string> PrebuiltDropdownOptions(PrebuiltMenuData.MenuType menuType)
    {
        PrebuiltMenuData data = Resources.Load<PrebuiltMenuData>("PrebuiltMenuData");

        if (menuType == PrebuiltMenuData.MenuType.setType)
        {
            return data.typeCodeAndCalibrationByInstrumentType.Keys.ToList();
        }
        if (menuType == PrebuiltMenuData.MenuType.testingEquipment)
        {
            return data.testGearDetailByType.Keys.ToList();
        }
        // The _defunct menu type is served from the fixed calibration type list, not the asset
        // data.
        if(menuType == PrebuiltMenuData.MenuType._defunct)
        {
            return CalibrationTypes();
        }
        return data.menuDataByMenuType[menuType];
    }
    public static void SetDropdownOptions(this TMP_Dropdown dropdown, PrebuiltMenuData.MenuType menuType)
    {
        dropdown.ClearOptions();

        var options = InstrumentUtil.PrebuiltDropdownOptions(menuType);

        dropdown.AddOptions(options);
    }

    /// <summary>
    /// With the blank entry, dropdown index n maps to enum value n-1.
    /// </summary>
    public static void SetDropdownOptions<TEnum>(this TMP_Dropdown dropdown,bool addBlankEntry = true) where TEnum : Enum
    {
        dropdown.ClearOptions();

        // Get enum values and their string representations
        var options = new List<string>();
        if (addBlankEntry)
        {
            options.Add("");
        }
        foreach (var enumValue in Enum.GetValues(typeof(TEnum)))
        {
            options.Add(enumValue.ToString());
        }

        // Add them to the dropdown
        dropdown.AddOptions(options);
    }
    /// <summary>
    /// Index 0 is "Unassigned", so users sit at their list position plus one; with duplicate full
    /// names the last match wins, and no match leaves Unassigned selected.
    /// </summary>
    public static void SetDropdownOptions(this TMP_Dropdown dropdown, List<UserObject> userObjects, UserObject taskAssignee)
    {
        dropdown.ClearOptions();

        int i = 0;
        int value = 0;
        var options = new List<string>();
        options.Add("Unassigned");
        foreach (UserObject user in userObjects)
        {
            i++;
            options.Add(user.fullName);
            if (taskAssignee != null && user.fullName.Equals(taskAssignee.fullName))
            {
                value = i;
            }
        }
        dropdown.AddOptions(options);

        dropdown.value = value;
        dropdown.RefreshShownValue(); // Refresh the dropdown to show the new options
    }
    /// <summary>
    /// Selects the last option whose text matches exactly; no match logs an error and falls back to
    /// index 0.
    /// </summary>
    public static void SetDropdownOptions(this TMP_Dropdown dropdown,string currentState)
    {
        bool found = false;
        for (var i = 0; i < dropdown.options.Count; i++) { 
        
            if (dropdown.options[i].text == currentState)
            {
                dropdown.value = i;
                found = true;
            }
        }
        if (!found)
        {
            Debug.LogError($"Unable to set {currentState}");
            dropdown.value = 0;
        }

        dropdown.RefreshShownValue(); // Refresh the dropdown to show the selected value
    }

    public static Dictionary<string, TestGearDetail> TestGearDetail()
    {
        PrebuiltMenuData data = Resources.Load<PrebuiltMenuData>("PrebuiltMenuData");

        return data.testGearDetailByType;
    }


    public static List<UIAssetSelectorModel> CreateUIAssetSelectorModels(this List<InstrumentObject> instruments)
    {
        // Return an empty list if instruments is null
        if (instruments == null)
        {
            return new List<UIAssetSelectorModel>();
        }

        // Create a list of UIAssetSelectorModel objects from the list of instruments
        return instruments
            .Where(i => i != null && !string.IsNullOrEmpty(i.tagIdentifier) && i.tagIdentifier.IndexOf("placeholder", StringComparison.OrdinalIgnoreCase) < 0) // Filter out instruments with null, empty or placeholder tags
            .Select(i => new UIAssetSelectorModel(i))
            .ToList();
    }

}
