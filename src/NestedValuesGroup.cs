using System;
using System.Collections.Generic;
using Realms;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A column group whose children are one cell per public instance field of givenType.
/// </summary>
public class NestedValuesGroup : FileCreationCSVDataValue  {

    public List<FileCreationCSVDataValue> groupValues;

    /// <summary>
    /// The base constructor already sets both fields; the only extra work here is building the
    /// child list.
    /// </summary>
    public NestedValuesGroup(string fieldValue, Type t) : base(fieldValue, t) {
        this.fieldValue = fieldValue;
        this.givenType = t as Type;
        this.BuildFieldNamesBasedOffType();
    }

    public NestedValuesGroup() {
    }
  

    public override List<string> GetValues(ICalibrationDataObject e, InstrumentObject i) {

        var results = new List<string>();

        if (givenType != typeof(CalibrationOutputGroup)) {
            foreach (var v in this.groupValues) {

                if (v.fieldValue == null) {
                    if (v.humanReadable != null) {
                        Debug.Log("Skipping " + v.humanReadable);
                    } else {
                        Debug.Log("Skipping a blank field value - no human readable");

                    }

                    if (this.fieldValue == "testGear") {
                        results.Add("No test gear recorded.");
                    }
                    // A child with no field name ends the group, so the children after it are
                    // dropped. For test gear it adds a placeholder text first.
                    break;
                }
                results.Add(v.GetValue(e, i));
            }
        }
        return results;
    }

    private void BuildFieldNamesBasedOffType() {
        if (this.givenType != null) {
            var fieldInfos = this.givenType.GetFields(BindingFlags.Public | BindingFlags.Instance);
            this.groupValues = new List<FileCreationCSVDataValue>();
            for (int i = 0; i < fieldInfos.Length; i++) {
                // Each child keeps the group's type, so GetValue resolves it against that same
                // type.
                FileCreationCSVDataValue cloneable = new FileCreationCSVDataValue(fieldInfos[i].Name, this.givenType);
                this.groupValues.Add(cloneable);
            }
        }
    }
}
