/// <summary>
/// Values for BaseCalibrationDataObject.calibrationType, which holds a CalibrationModesTypes as an
/// int; OnLine is the transmitter calibration the stress test seeds.
/// </summary>
public static class CalibrationType
{
    public const int OnLine = (int)CalibrationModesTypes.transmitter;
}
