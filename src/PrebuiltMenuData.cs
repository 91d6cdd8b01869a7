using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Sirenix.OdinInspector;

[CreateAssetMenu(fileName = "data", menuName = "ScriptableObjects/Menudata", order = 1)]
public class PrebuiltMenuData : SerializedScriptableObject
{
    /// <summary>
    /// Editing methods do nothing unless this is set, so stored menu data is not overwritten by
    /// accident.
    /// </summary>
    public bool editingData = false;
    public Dictionary<MenuType, List<string>> menuDataByMenuType = new Dictionary<MenuType, List<string>>();
    public Dictionary<string, System.Tuple<string, int>> typeCodeAndCalibrationByInstrumentType;

    [TextArea] public string content;
    [TextArea] public string typecode;
    [TextArea] public string instrumentType;
    [TextArea] public string calibrationPoints;

    public CalibrationTypeAgainstEquipmentCode TypeViaEqupiment;
    public Dictionary<string, TestGearDetail> testGearDetailByType;
    [TextArea] public string testGearName;
    [TextArea] public string testGearSerial;
    [TextArea] public string testGearCalibrationExpiry;
    public Dictionary<string, string> testGearBySubpanelID;

    public enum MenuType
    {
        pressureUnits,//eg kPa Bar etc
        units,//eg Inches, cm, mm
        manufacturer,//eg endress
        _defunct,
        setType,//eg Fly or Body
        testingEquipment,//eg thermohydrometer
        transmitterFailOutputs,
        controlValveFailOutputs
    }


    public void AddContent(MenuType m)
    {
        if (!editingData)
        {
            return;
        }
        // Accepts Windows, old Mac and Unix line endings; empty lines are kept as empty entries.
        string[] lines = content.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
        menuDataByMenuType[m] = lines.ToList<string>();
    }

     
    /// <summary>
    /// Throws if a key is already present, so it can only be run once on an empty dictionary.
    /// </summary>
    public void GenerateTestGearDictionary()
    {
        foreach (var kvp in this.testGearDetailByType)
        {
            testGearBySubpanelID.Add(kvp.Key, kvp.Key);
        }
    }

    public void AddHumanReadable()
    {
        foreach (var kvp in this.testGearDetailByType)
        {
            kvp.Value.humanReadable = kvp.Key;
        }
    }

    /// <summary>
    /// The three text areas must have matching line counts: line i of each forms one entry. Fewer
    /// instrument types or points than type codes throws an index error; a non-numeric point count
    /// throws on parsing; a repeated instrument type throws on Add.
    /// </summary>
    public void CreateCalibrationSet()
    {
        if (!editingData)
        {
            return;
        }
        string[] typeCodeList = typecode.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
        string[] instrumentTypeList = instrumentType.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
        string[] calibrationPointsList = calibrationPoints.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);

        for (int i = 0; i < typeCodeList.Length; i++)
        {
            typeCodeAndCalibrationByInstrumentType.Add(instrumentTypeList[i], new System.Tuple<string, int>(typeCodeList[i], int.Parse(calibrationPointsList[i].Trim())));
        }
    }

    /// <summary>
    /// An empty or null code matches everything. When nothing matches, the whole list is returned
    /// instead of an empty one, sorted by type code either way.
    /// </summary>
    public List<KeyValuePair<string, System.Tuple<string, int>>> GetPossibleMatchesBasedOnCode(string equipmentCode)
    {
        List<KeyValuePair<string, System.Tuple<string, int>>> matches = new List<KeyValuePair<string, System.Tuple<string, int>>>();
        List<KeyValuePair<string, System.Tuple<string, int>>> allItems = new List<KeyValuePair<string, System.Tuple<string, int>>>();

        foreach (var item in this.typeCodeAndCalibrationByInstrumentType)
        {
            if (string.IsNullOrEmpty(equipmentCode) || item.Value.Item1.IndexOf(equipmentCode, StringComparison.OrdinalIgnoreCase) >= 0 || item.Key.IndexOf(equipmentCode, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                matches.Add(item);
            }
            allItems.Add(item);
        }

        var matchesSorted = matches.OrderBy(kvp => kvp.Value.Item1).ToList();
        var allSorted = allItems.OrderBy(kvp => kvp.Value.Item1).ToList();

        if (matches.Count < 1)
        {
            return allSorted;
        }
        return matchesSorted;
    }

    /// <summary>
    /// For example, type code "PT" and name "Pressure Transmitter" give "[PT] Pressure
    /// Transmitter".
    /// </summary>
    public static string ToFullDetail(KeyValuePair<string, System.Tuple<string, int>> e)
    {
        return $"[{e.Value.Item1}] {e.Key}";
    }

    /// <summary>
    /// Returns the first entry whose type code matches, ignoring case, otherwise the readable name
    /// of the mode looked up from the code.
    /// </summary>
    public string GetFulInstrumentDescriptionByTypeCode(string typeCode)
    {
        foreach (var item in this.typeCodeAndCalibrationByInstrumentType)
        {
            if (string.Equals(item.Value.Item1, typeCode, StringComparison.OrdinalIgnoreCase))
            {
                return item.Key;
            }
        }
        return InstrumentUtil.HumanReadable(this.TypeViaEqupiment.GetMode(typeCode));
    }

    [Serializable]
    public class CalibrationTypeAgainstEquipmentCode
    {
        public List<string> controlValve;
        public List<string> transmitter;
        public List<string> transmitterSightOnly;
        public List<string> digitalSwitch;

        /// <summary>
        /// Lists are checked in this order, so a code in more than one list takes the first.
        /// Sight-only transmitters count as transmitters, and unknown codes fall back to control
        /// valve.
        /// </summary>
        public CalibrationModesTypes GetMode(string equipmentCode)
        {
            if (this.controlValve.Contains(equipmentCode))
            {
                return CalibrationModesTypes.controlValve;
            }

            if (this.transmitter.Contains(equipmentCode))
            {
                return CalibrationModesTypes.transmitter;
            }

            if (this.transmitterSightOnly.Contains(equipmentCode))
            {
                return CalibrationModesTypes.transmitter;
            }

            if (this.digitalSwitch.Contains(equipmentCode))
            {
                return CalibrationModesTypes.digitalSwitch;
            }

            return CalibrationModesTypes.controlValve;
        }
        public List<string> AllPossibleCombinations
        {
            get
            {
                return Enumerable.Concat(Enumerable.Concat(Enumerable.Concat(this.controlValve, this.transmitter), this.transmitterSightOnly), this.digitalSwitch).ToList();
            }
        }
    }

    /// <summary>
    /// First matches on the description ignoring case, then treats the input itself as a type code.
    /// </summary>
    internal CalibrationModesTypes FuzzyGetInstrumentModeType(string equipmentCodeOrEquipmentDescription)
    {
        foreach (var item in this.typeCodeAndCalibrationByInstrumentType)
        {
            if (item.Key.Equals(equipmentCodeOrEquipmentDescription, StringComparison.OrdinalIgnoreCase))
            {
                return this.TypeViaEqupiment.GetMode(item.Value.Item1);
            }
        }
        return this.TypeViaEqupiment.GetMode(equipmentCodeOrEquipmentDescription);
        
    }
    /// <summary>
    /// Description match ignores case but type code match is case-sensitive. With no match the
    /// first entry is returned, which throws if the dictionary is empty.
    /// </summary>
    internal KeyValuePair<string, System.Tuple<string, int>> FuzzyGetInstrument(string equipmentCodeOrEquipmentDescription)
    {
        foreach (var item in this.typeCodeAndCalibrationByInstrumentType)
        {
            Debug.LogError("Looking for " + equipmentCodeOrEquipmentDescription + "against " + item.Key);
            if (item.Key.Equals(equipmentCodeOrEquipmentDescription, StringComparison.OrdinalIgnoreCase))
            {
                Debug.LogError("Match found");
                return item;
            }
        }

        foreach (var item in this.typeCodeAndCalibrationByInstrumentType)
        {
            if (item.Value.Item1.Equals(equipmentCodeOrEquipmentDescription))
            {
                return item;
            }
        }
        Debug.LogError("no match with " + equipmentCodeOrEquipmentDescription);
        return this.typeCodeAndCalibrationByInstrumentType.ToList()[0];//return first
    }
}
