/*
 * Reads calibration settings from the input fields of whichever view matches
 * Constants.currentCalibrationMode, and builds calibration data objects from a view. Awake
 * publishes the instance through Constants.readWrite for other code to use. Values are parsed with
 * TryParse, which writes 0 when the text is empty or unparsable, so a bad field reads as 0 rather
 * than failing.
 */
using System;
using Realms;
using Unity.Services.RemoteConfig;
using UnityEngine;
using UnityEngine.UI;
using MongoDB.Bson;

public class UIAddCalibrationReadWrite : MonoBehaviour
{
    public enum DigitalSwitchFailState
    {
        Open,
        Closed,
        HoldLast
    }

    public enum DigitalSwitchNormalState
    {
        NO,
        NC
    }

    [SerializeField] public DigitalSwitchView digitalSwitchView;

    [SerializeField] private ControlValveView controlValveView;
    [SerializeField] private TransmitterView transmitterView;
    [SerializeField] private Button pdfButton;

    public DigitalSwitchFailState digitalSwitchFailState;
    public DigitalSwitchNormalState digitalSwitchNormalState;

    private void Awake()
    {
        // If several instances wake, the last one to run Awake is the one Constants.readWrite
        // holds.
        Constants.readWrite = this;
    }

    /// <summary>
    /// Returns 1 only when the mode is not one of the three, or the view for the mode is missing.
    /// Otherwise it returns the parsed field, for example "0.5" gives 0.5 and "" gives 0. Parsing
    /// follows the current culture's decimal separator.
    /// </summary>
    public float maxPermissableError
    {
        get
        {
            var m = Constants.currentCalibrationMode;
            var i = 1f;
            switch (m)
            {
                case CalibrationModesTypes.controlValve:
                    if (controlValveView != null)
                    {
                        float.TryParse(controlValveView.maxPermissableError.text, out i);
                    }
                    else
                    {
                        Debug.LogError("controlValveView view was null");
                    }

                    break;
                case CalibrationModesTypes.digitalSwitch:
                    if (digitalSwitchView != null)
                    {
                        float.TryParse(digitalSwitchView.maxPermissableError.text, out i);
                    }
                    else
                    {
                        Debug.LogError("digitalswitch view was null");
                    }

                    break;
                case CalibrationModesTypes.transmitter:
                    if (transmitterView != null)
                    {
                        float.TryParse(transmitterView.maxPermissableError.text, out i);
                    }
                    else
                    {
                        Debug.LogError("transmitter view was null");
                    }

                    break;
            }

            return i;
        }
    }

    internal void SetDefaults(CalibrationModesTypes m)
    {
    }

    /// <summary>
    /// Creates T through a constructor that takes the view object for T. Types other than the three
    /// calibration objects make GetViewForType throw, and a T without a matching constructor makes
    /// Activator throw.
    /// </summary>
    public T GenerateCalibrationDataObject<T>() where T : RealmObject
    {
        var v = GetViewForType<T>();
        return (T)Activator.CreateInstance(typeof(T), new object[] { v });
    }
    
    /// <summary>
    /// Same as the overload, then writes the given ID through reflection. If T has no writable
    /// public property named ID, the object keeps whatever ID its constructor gave it, with no
    /// error.
    /// </summary>
    public T GenerateCalibrationDataObject<T>(ObjectId id) where T : RealmObject
    {
        var v = GetViewForType<T>();
        T instance = (T)Activator.CreateInstance(typeof(T), new object[] { v });
        Debug.Log("Generating data object" + typeof(T) + id.ToString());

        // Set the ID property manually after object creation
        var idProperty = typeof(T).GetProperty("ID");
        if (idProperty != null && idProperty.CanWrite)
        {
            idProperty.SetValue(instance, id);
        }
        
        return instance;
    }

    public object GetViewForType<T>()
    {
        if (typeof(T) == typeof(ControlValveCalibrationDataObject))
        {
            return controlValveView;
        }

        if (typeof(T) == typeof(DigitalSwitchCalibrationDataObject))
        {
            return digitalSwitchView;
        }

        if (typeof(T) == typeof(TransmitterCalibrationDataObject))
        {
            return transmitterView;
        }

        throw new InvalidOperationException("Unsupported type");
    }

    /// <summary>
    /// Any mode other than control valve or digital switch uses the transmitter view in both the
    /// getter and the setter. The setter writes the number into the field as text, so the next get
    /// parses it back.
    /// </summary>
    public int CalibrationPoints
    {
        get
        {
            var result = 5;
            if (Constants.currentCalibrationMode == CalibrationModesTypes.controlValve)
            {
                int.TryParse(controlValveView.calibrationPoints.text, out result);
            }
            else if (Constants.currentCalibrationMode == CalibrationModesTypes.digitalSwitch)
            {
                result = 4;
                int.TryParse(digitalSwitchView.calibrationPoints.text, out result);
            }
            else
            {
                int.TryParse(transmitterView.calibrationPoints.text, out result);
            }

            return result;
        }
        set
        {
            if (Constants.currentCalibrationMode == CalibrationModesTypes.controlValve)
            {
                controlValveView.calibrationPoints.text = value.ToString();
            }
            else if (Constants.currentCalibrationMode == CalibrationModesTypes.digitalSwitch)
            {
                Debug.LogError("setting " + value);
                digitalSwitchView.calibrationPoints.text = value.ToString();
            }
            else
            {
                transmitterView.calibrationPoints.text = value.ToString();
            }
        }
    }

    /// <summary>
    /// x holds the range minimum and y the maximum. A digital switch has no input range and yields
    /// (0, 0).
    /// </summary>
    internal Vector2 inputSignal
    {
        get
        {
            var m = Constants.currentCalibrationMode;
            var v = Vector2.zero;
            switch (m)
            {
                case CalibrationModesTypes.controlValve:
                    float.TryParse(controlValveView.inputRangeMin.text, out v.x);
                    float.TryParse(controlValveView.inputRangeMax.text, out v.y);
                    break;
                case CalibrationModesTypes.digitalSwitch:
                    break;
                case CalibrationModesTypes.transmitter:
                    float.TryParse(transmitterView.inputRangeMin.text, out v.x);
                    float.TryParse(transmitterView.inputRangeMax.text, out v.y);
                    break;
            }

            return v;
        }
    }

    /// <summary>
    /// Maximum minus minimum, so a 4–20 input gives 16. A digital switch gives 0.
    /// </summary>
    internal float InputRange
    {
        get
        {
            var type = Constants.currentCalibrationMode;
            var rang = inputSignal;
            return (rang.y - rang.x);
        }
    }

    internal Vector2 outputSignal
    {
        get
        {
            var m = Constants.currentCalibrationMode;
            var v = Vector2.zero;
            switch (m)
            {
                case CalibrationModesTypes.controlValve:
                    float.TryParse(controlValveView.outputRangeMin.text, out v.x);
                    float.TryParse(controlValveView.outputRangeMax.text, out v.y);
                    break;
                case CalibrationModesTypes.digitalSwitch:
                    break;
                case CalibrationModesTypes.transmitter:
                    float.TryParse(transmitterView.outputRangeMin.text, out v.x);
                    float.TryParse(transmitterView.outputRangeMax.text, out v.y);
                    break;
            }

            return v;
        }
    }

    /// <summary>
    /// Both ranges re-read and re-parse the fields on every access. An output of 0–100 gives 100.
    /// </summary>
    public float outputSignalRange => (outputSignal.y - outputSignal.x);
    public float inputSignalRange => (inputSignal.y - inputSignal.x);

    /// <summary>
    /// Only the control valve view has this toggle. Every other mode reports false.
    /// </summary>
    public bool UpDown
    {
        get
        {
            switch (Constants.currentCalibrationMode)
            {
                case CalibrationModesTypes.controlValve:
                    return controlValveView.onUpDownToggle.isOn;
                default:
                    return false;
            }
        }
    }

    /// <summary>
    /// Reads the control valve's reverse-acting toggle. Other modes always report direct acting
    /// (false).
    /// </summary>
    public bool ReverseActing
    {
        get
        {
            switch (Constants.currentCalibrationMode)
            {
                case CalibrationModesTypes.controlValve:
                    return controlValveView.reverseActing.isOn;
                default:
                    return false;
            }
        }
    }
}
