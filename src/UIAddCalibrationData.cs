/*
 * Holds the active calibration mode, references to the three equipment views and the read/write
 * component, plus a per-mode map of view sets. The only logic is a plain property around one flag.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;

public class UIAddCalibrationData : SerializedMonoBehaviour
{
    public CalibrationModesTypes currentCalibrationMode;

    [UnityEngine.SerializeField]
    private TransmitterView transmitterView;

    [UnityEngine.SerializeField]
    private DigitalSwitchView digitalSwitchView;

    [UnityEngine.SerializeField]
    private ControlValveView controlValveView;

    [UnityEngine.SerializeField]
    private UIAddCalibrationReadWrite readWrite;

    [UnityEngine.SerializeField]
    private CanvasGroup self;

    private bool _revisitingCalibration;

    /// <summary>
    /// A pass-through with no side effects on set.
    /// </summary>
    public bool revisitingCalibration
    {
        get { return _revisitingCalibration; }
        set
        {
            _revisitingCalibration = value;
        }
    }

    /// <summary>
    /// Keyed by calibration mode. Odin serializes the dictionary so it can be filled in the
    /// inspector.
    /// </summary>
    public Dictionary<CalibrationModesTypes, UIAddCalibrationDataSet> sets =
        new Dictionary<CalibrationModesTypes, UIAddCalibrationDataSet>();
}

[Serializable]
public class UIAddCalibrationDataSet
{
    public EquipmentView equipmentView;
}
