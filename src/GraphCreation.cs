using System;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// Builds calibration-point rows under builtPoint for the current calibration mode and reads them
/// back as data objects.
/// </summary>
public class GraphCreation : SerializedMonoBehaviour
{
    public Dictionary<CalibrationModesTypes, List<GameObject>> titleElementsByCalibration;

    public Transform builtPoint;
    public List<GraphRow> builtRows = new List<GraphRow>();

    [SerializeField] private GraphRowControlValve controlValveRow;
    [SerializeField] private GraphRowDigitalSwitch digitalSwitchRow;
    [SerializeField] private GraphRowTransmitter transmitterRow;
    [SerializeField] private UIAddCalibrationReadWrite readWrite;

    public List<GraphRowControlValveDataObject> ReadAsControlValveObject()
    {
        Debug.Log("Control valve views being turned into a data object now");

        var result = new List<GraphRowControlValveDataObject>();

        // Only active rows are read, so rows hidden for reuse are skipped. The cast throws
        // InvalidCastException if a row is of another mode's type.
        foreach (var r in builtRows)
        {
            if (r.isActiveAndEnabled)
            {
                result.Add(new GraphRowControlValveDataObject((GraphRowControlValve) r));
            }
        }

        return result;
    }

    public List<GraphRowDigitalSwitchDataObject> ReadAsDigitalSwitchObject()
    {
        var result = new List<GraphRowDigitalSwitchDataObject>();

        foreach (var r in builtRows)
        {
            if (r.isActiveAndEnabled)
            {
                result.Add(new GraphRowDigitalSwitchDataObject((GraphRowDigitalSwitch) r));
            }
        }

        return result;
    }

    public List<GraphRowTransmitterDataObject> ReadAsTransmitterObject()
    {
        var result = new List<GraphRowTransmitterDataObject>();
        
        Debug.LogError("** ATTN **)" + builtRows.Count);

        foreach (var r in builtRows)
        {
            Debug.Log("Iterating through all the built rows : checking item - " + r.isActiveAndEnabled + " - type is " +
                      r.GetType());
            if (r.isActiveAndEnabled)
            {
                result.Add(new GraphRowTransmitterDataObject((GraphRowTransmitter) r));
            }
        }

        return result;
    }

    // set, based on object
    public void Set(TransmitterCalibrationDataObject t)
    {
        // Switches the titles and clears the rows without generating defaults; the rows come from
        // the saved values instead.
        Clear();
        Set(CalibrationModesTypes.transmitter, false);

        foreach (var value in t.values)
        {
            var fromPrefab = Instantiate(transmitterRow, builtPoint);
            fromPrefab.Set(value);

            builtRows.Add(fromPrefab);
        }

        // Writes the number of active rows back as the point count.
        UpdateCount();
    }

    public void Set(DigitalSwitchCalibrationDataObject t)
    {
        Clear();
        Set(CalibrationModesTypes.digitalSwitch, false);

        foreach (var value in t.values)
        {
            var fromPrefab = Instantiate(digitalSwitchRow, builtPoint);
            fromPrefab.Set(value);

            builtRows.Add(fromPrefab);
        }

        UpdateCount();
    }

    public void Set(ControlValveCalibrationDataObject t)
    {
        Clear();
        Set(CalibrationModesTypes.controlValve, false);

        foreach (var value in t.values)
        {
            var fromPrefab = Instantiate(controlValveRow, builtPoint);
            fromPrefab.Set(value);

            builtRows.Add(fromPrefab);
        }

        UpdateCount();
    }


    /// <summary>
    /// Destroys the row objects and forgets them, so the next build instantiates fresh rows.
    /// </summary>
    private void Clear()
    {
        Util.DestroyChildren(builtPoint.gameObject);
        builtRows.Clear();
    }


    // set, clears all previously built rows, resets interface to base mode is
    public void Set(CalibrationModesTypes m, bool generateNewSet = true)
    {
        // Title elements are shown only for the selected mode.
        foreach (var element in titleElementsByCalibration)
        {
            foreach (var g in element.Value)
            {
                g.gameObject.SetActive(element.Key == m);
            }
        }

        Clear();

        if (generateNewSet)
        {
            // The point count comes from the selected instrument; the looked-up default count is
            // only logged.
            var instrument = InspecRealm.instance.GetSelectedInstrument();

            if (instrument != null)
            {
                var item = InstrumentUtil.LoadEquipmentObject().FuzzyGetInstrument(instrument.equipmentCode);
                var count = item.Value.Item2;

                Debug.Log(instrument.tagIdentifier + ">  lookup " + instrument.equipmentCode + " was " + count);

                Constants.readWrite.CalibrationPoints = instrument.calibrationPoints;
            }
            else
            {
                Debug.Log("Lookup was null?");
            }

            GenerateSets();
        }
    }

    public void GenerateSets()
    {
        var numberOfItems = Constants.readWrite.CalibrationPoints;

        // Control valve with UpDown uses up/down points; every other case uses standard points.
        // The result is indexed by i, so it needs at least CalibrationPoints entries.
        var calibrationPoints =
            Constants.currentCalibrationMode == CalibrationModesTypes.controlValve && readWrite.UpDown
                ? XCalibration.GetUpDownCalibrationPoints(Constants.readWrite.CalibrationPoints)
                : XCalibration.GetStandardCalibrationPoints(Constants.readWrite.CalibrationPoints);

        // All rows are hidden first. Rows within the count are reactivated or created, and surplus
        // rows stay hidden, which reads and UpdateCount ignore.
        foreach (var graphRow in builtRows)
        {
            graphRow.gameObject.SetActive(false);
        }

        for (var i = 0; i < Constants.readWrite.CalibrationPoints; i++)
        {
            var percent = calibrationPoints[i];

            if (Constants.currentCalibrationMode == CalibrationModesTypes.controlValve)
            {
                var item = builtRows.Count > i
                    ? (GraphRowControlValve) builtRows[i]
                    : Instantiate(controlValveRow, builtPoint);

                item.gameObject.SetActive(true);
                // Reverse acting mirrors the percent, so 25 becomes 75.
                percent = readWrite.ReverseActing ? 100 - percent : percent;
                item.Set(percent);

                // The Contains check stops a reused row from being added twice.
                if (!builtRows.Contains(item))
                    builtRows.Add(item);
            }
            else if (Constants.currentCalibrationMode == CalibrationModesTypes.digitalSwitch)
            {
                var item = builtRows.Count > i
                    ? (GraphRowDigitalSwitch) builtRows[i]
                    : Instantiate(digitalSwitchRow, builtPoint);

                item.gameObject.SetActive(true);
                item.Set();

                if (!builtRows.Contains(item))
                    builtRows.Add(item);
            }
            else if (Constants.currentCalibrationMode == CalibrationModesTypes.transmitter)
            {
                var item = builtRows.Count > i
                    ? (GraphRowTransmitter) builtRows[i]
                    : Instantiate(transmitterRow, builtPoint);

                item.gameObject.SetActive(true);
                item.Set(percent);

                if (!builtRows.Contains(item))
                    builtRows.Add(item);
            }
        }

        // The switch buttons are refreshed only after the rows exist.
        if (Constants.currentCalibrationMode == CalibrationModesTypes.digitalSwitch)
        {
            readWrite.digitalSwitchView.UpdateButtonState();
        }
    }

    /// <summary>
    /// Appends one blank row for the current mode, then recounts.
    /// </summary>
    public void GenerateBlankSet()
    {
        Debug.LogError("$$$");

        if (Constants.currentCalibrationMode == CalibrationModesTypes.transmitter)
        {
            var fromPrefab = Instantiate(transmitterRow, builtPoint);
            builtRows.Add(fromPrefab);
            fromPrefab.SetBlank();
        }
        else if (Constants.currentCalibrationMode == CalibrationModesTypes.controlValve)
        {
            var fromPrefab = Instantiate(controlValveRow, builtPoint);
            builtRows.Add(fromPrefab);
            fromPrefab.SetBlank();
        }
        else if (Constants.currentCalibrationMode == CalibrationModesTypes.digitalSwitch)
        {
            var fromPrefab = Instantiate(digitalSwitchRow, builtPoint);
            builtRows.Add(fromPrefab);
            fromPrefab.SetBlank();
        }

        UpdateCount();
    }

    internal void RemoveSet()
    {
        // Drops one point and rebuilds the row set for the new count.
        Constants.readWrite.CalibrationPoints -= 1;

        GenerateSets();
    }

    public void UpdateCount()
    {
        var count = 0;

        foreach (var r in builtRows)
        {
            // activeSelf excludes rows that GenerateSets left hidden.
            if (r.gameObject.activeSelf)
                count += 1;
        }

        readWrite.CalibrationPoints = count;
    }

    /// <summary>
    /// Only digital switch rows are refilled, marked passing and evaluated; in other modes all rows
    /// just end up hidden.
    /// </summary>
    internal void Autofill()
    {
        // hide
        foreach (var graphRow in builtRows)
        {
            graphRow.gameObject.SetActive(false);
        }

        for (var i = 0; i < Constants.readWrite.CalibrationPoints; i++)
        {
            if (Constants.currentCalibrationMode == CalibrationModesTypes.digitalSwitch)
            {
                var item = builtRows.Count > i
                    ? (GraphRowDigitalSwitch) builtRows[i]
                    : Instantiate(digitalSwitchRow, builtPoint);

                item.gameObject.SetActive(true);
                item.Set();
                item.SetPassing();
                item.Evaluate();

                if (!builtRows.Contains(item))
                    builtRows.Add(item);
            }
        }
    }

    internal void CheckMaxError()
    {
        foreach (var item in builtRows)
        {
            item.QueryMaxError();
        }
    }

    /// <summary>
    /// Any range change rebuilds the points.
    /// </summary>
    internal void InputRangeUpdated()
    {
        GenerateSets();
    }

    internal void OutputRangedUpdated()
    {
        GenerateSets();
    }
}
