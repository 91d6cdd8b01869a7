using System;

/// <summary>
/// A calibration of an instrument: transmitter, control valve, digital switch or PDF certificate.
/// </summary>
public interface ICalibrationDataObject : ITracked, IDataObject, IExportableData
{
    BaseCalibrationDataObject baseObject { get; }
    DateTimeOffset Date { get; }
    CalibrationModesTypes GetCalibrationType { get; }
    InstrumentObject parentInstrument { get; set; }
}
