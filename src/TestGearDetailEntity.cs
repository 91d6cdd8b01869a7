/// <summary>
/// One item of test gear; the calibration expiry is held as text, not as a date.
/// </summary>
public class TestGearDetailEntity : TrackedEntity
{
    public string humanReadable { get; set; }
    public string serial { get; set; }
    public string calibrationExpiry { get; set; }
}
