using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Realms;

[Serializable]
public class FileCreationCSVDataValue  {

    public Type givenType;
    public string humanReadable;
    public string fieldValue;

    public bool isEnabled = true;

    public FileCreationCSVDataValue(string fieldValue, Type t) {
        this.fieldValue = fieldValue;
        givenType = t;
        isEnabled = true;
    }

    public FileCreationCSVDataValue(FileCreationCSVDataValue f) {
        this.givenType = f.givenType;
        this.humanReadable = f.humanReadable;
        this.fieldValue = f.fieldValue;
        this.isEnabled = f.isEnabled;
    }

    public FileCreationCSVDataValue() {
    }

    /// <summary>
    /// The named fields are checked before any type dispatch. Example: "nextCalibrationDue" with a
    /// value of 12 gives "12 Months", or the instrument's raw number with no unit when there is no
    /// calibration.
    /// </summary>
    public virtual string GetValue(ICalibrationDataObject e, InstrumentObject i) {
        if (this.fieldValue.Equals("initials")) {
            return e != null ? e.baseObject.calibrationConductedBy.fullName : "-";
        } else if (this.fieldValue.Equals("nextCalibrationDue")) {
            if (e != null) {
                return e.baseObject.nextCalibrationDue.ToString() + " Months";
            } else {
                return i.calibrationDueEveryXMonthes.ToString();
            }
        }
        else if (this.fieldValue.Equals("calibratoinPoints")) {
            return e != null ? e.baseObject.calibratoinPoints.ToString() : "-";
        }  
        else if (this.fieldValue.Equals("instrumentType")) {
            return InstrumentUtil.GetInstrumentFullDescription(i.equipmentCode);
        }
        Debug.Log("Query in " + this.givenType + " given type " + typeof(ICalibrationDataObject).IsAssignableFrom(this.givenType));

            // Lookup order is the calibration's own field first, then the same name as a property
            // on its baseObject, and "-" when neither is found.
            if (typeof(ICalibrationDataObject).IsAssignableFrom(givenType)) {

            Debug.Log("Search start in calibration: " + this.fieldValue);

            if (this.fieldValue.Equals("date")) {
                return Util.ToLocalDate(e.Date);
            }

            if (typeof(ICalibrationDataObject).IsAssignableFrom(givenType)) {
                if (this.fieldValue.Equals("date")) {
                    return Util.ToLocalDate(e.Date);
                }

                Debug.Log("Could not locate target " + this.fieldValue + "searching calibration... inspecting " + this.givenType.ToString());
                var value = Util.csvFriendlyString(e.GetFieldValue(this.fieldValue));
                if (value != null) {
                    return value;
                }
                var field = Util.FindProperty(e.GetType(), "baseObject");
                if (field != null) {
                    var @object = field.GetValue(e) as BaseCalibrationDataObject;
                    if (@object != null) {
                        //I know it isn't found in the calibration data object, try and find it in the base calibration data object (which
                        //can contain stuff needed for display).

                        PropertyInfo q = Util.FindProperty(@object.GetType(), this.fieldValue);
                        Debug.LogError("Searching baseobject for " + this.fieldValue);
                        if (q != null) {
                            if (q.PropertyType == typeof(System.DateTimeOffset)) {
                                // DateTimeOffset goes through ToLocalDate so dates match the
                                // "date" column's format.
                                return Util.ToLocalDate((DateTimeOffset)q.GetValue(@object));
                            } else {
                                var v = q.GetValue(@object);
                                if (v != null) {
                                    return Util.csvFriendlyString(v.ToString());
                                } else {
                                    return "-";
                                }

                            }
                        }
                    }
                }
            }

            return "-";
        } else if (this.givenType == typeof(InstrumentObject)) {
            if (e is DigitalSwitchCalibrationDataObject && this.fieldValue.Equals("inputSignal")) {
                //Suppresor code... should never be hit.
                Debug.LogError("DS");
                    return "-";
            }
            return i.GetFieldValue(this.fieldValue);
        } else if (this.givenType != null) {
            Debug.LogError($"Unaccounted for value grab. Given Type: {this.givenType}, Field Value: {this.fieldValue ?? "null"}");
        } else {
            Debug.Log($"Given type is null: {(this.givenType == null)}. Field Value: {this.fieldValue ?? "null"}");
        }
        Debug.Log("Lookup failed. Unable to find value.");
        return "";
    }

    public virtual List<string> GetValues(ICalibrationDataObject calibration, InstrumentObject instrument) {
        Debug.LogError("hit this one " + this.GetType());
        return new List<string>();

    }

    /// <summary>
    /// Uses an exact type check so subclasses never fall into the single-value branch. "testGear"
    /// groups emit one value from GetValue instead of expanding their children.
    /// </summary>
    public virtual List<string> GetCSVValue(ICalibrationDataObject calibration, InstrumentObject instrument) {
        var result = new List<string>();

        if (this is NestedValuesGroup ng) {
            Debug.Log("group pull" + ng.fieldValue);

            if (ng.fieldValue == "testGear") {
                result.Add(GetValue(calibration, instrument));
                //catch the test gear
            } else {
                result.AddRange(ng.GetValues(calibration, instrument));
            }
        } else if (this.GetType() == typeof(FileCreationCSVDataValue)) {
            result.Add(GetValue(calibration, instrument));
        } else if (this is CalibrationOutputGroup ngg) {
            result.AddRange(ngg.GetValues(calibration, instrument));
        } else {
            Debug.Log("TYPE NOT CAUGHT" + this.GetType());
        }

        return result;
    }
}
