/// <summary>
/// The kind of calibration. Stored as an int and as its name, and picked by dropdown index, so
/// members keep their order.
/// </summary>
public enum CalibrationModesTypes
{
    transmitter,
    controlValve,
    digitalSwitch,
    pdf
}
